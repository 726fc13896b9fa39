/*
 * Holds the minimum text length for name search, a check for active wizard questions on a product
 * detail, and CriarOpcoes. CriarOpcoes turns the category and product sort settings into the
 * product order that ListarProduto uses.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoInfoService
    {
        /// <summary>
        /// Minimum text length for the name pass in PesquisarProdutosIntenal; shorter text searches
        /// by code only.
        /// </summary>
        private const int MinimoCaracteresPesquisaDescricao = 2;

        #region ..: Verificacoes :..

        /// <inheritdoc/>
        public SingleResponse<bool> VerificarPerguntasAtivas(int codProdutoDetalhe)
        {
            try
            {
                // Delegates to the wizard repository; any failure becomes a failed response.
                bool haPerguntasAtivas = Options.Unit.ProdutoDetalheWizard.VerificarPerguntasAtivas(codProdutoDetalhe);

                return new SingleResponse<bool>(haPerguntasAtivas);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        private CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTOS> CriarOpcoes()
        {
            var opcoes = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<PRODUTOS>();

            var produtoConfig = ConfiguracaoFlyweight.GetProdutoConfig();

            // Builds one of four orders from the two settings. Both DESCRICAO sorts by category
            // description, then product name. Categories by DESCRICAO with products by ORDEM
            // places product ORDEM between those two. Both ORDEM sorts by category ORDEM, category
            // description, product ORDEM, then name. Any other pair falls to the last branch,
            // which leaves out product ORDEM.
            if (produtoConfig.OrdenacaoCategorias == CALVONO.Common.OpcoesOrdenacaoProduto.DESCRICAO.GetDescription()
                && produtoConfig.OrdenacaoProdutos == CALVONO.Common.OpcoesOrdenacaoProduto.DESCRICAO.GetDescription())
            {
                opcoes.Order = r => r.OrderBy(p => p.ETIQUETAS.DESCRICAO).ThenBy(p => p.NOME);
            }
            else if (produtoConfig.OrdenacaoCategorias == CALVONO.Common.OpcoesOrdenacaoProduto.DESCRICAO.GetDescription()
                     && produtoConfig.OrdenacaoProdutos == CALVONO.Common.OpcoesOrdenacaoProduto.ORDEM.GetDescription())
            {
                opcoes.Order = r => r.OrderBy(p => p.ETIQUETAS.DESCRICAO).ThenBy(p => p.ORDEM).ThenBy(p => p.NOME);
            }
            else if (produtoConfig.OrdenacaoCategorias == CALVONO.Common.OpcoesOrdenacaoProduto.ORDEM.GetDescription()
                     && produtoConfig.OrdenacaoProdutos == CALVONO.Common.OpcoesOrdenacaoProduto.ORDEM.GetDescription())
            {
                opcoes.Order = r => r.OrderBy(p => p.ETIQUETAS.ORDEM).ThenBy(p => p.ETIQUETAS.DESCRICAO)
                                     .ThenBy(p => p.ORDEM).ThenBy(p => p.NOME);
            }
            else
            {
                opcoes.Order = r => r.OrderBy(p => p.ETIQUETAS.ORDEM).ThenBy(p => p.ETIQUETAS.DESCRICAO).ThenBy(p => p.NOME);
            }

            return opcoes;
        }

        #endregion

    }
}
