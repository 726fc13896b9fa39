/*
 * Extension methods that move data between the WIZARDOPCOES option entity and the question-option
 * models and DTOs. An option row holds either free-text observations or a product detail reference
 * with quantity limits. Each kind has its own DTO mapper that fills its fields and resets the
 * other kind's fields.
 */
using System;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos.Mappers
{
    public static class MapperWizardOpcao
    {
        #region TemplateToModel

        public static PerguntaOpcaoModel Map(this WIZARDOPCOES source)
        {
            return source.MapObject<PerguntaOpcaoModel>();
        }

        #endregion

        public static void Map(this PerguntaOpcaoModel source, WIZARDOPCOES dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static void Map(this OpcaoObservacaoDto source, WIZARDOPCOES dest)
        {
            dest.CODIGOWIZARDPERGUNTA = source.CodigoPergunta;
            // Trims and removes NUL characters; a null observation stays null because of the
            // null-conditional operator.
            dest.OBSERVACAO = source.Observacao?.Trim().Replace("\0", ""); //Obs.: Evita o carácter nulo 
            dest.OBSERVACAOCUPOM = source.ObservacaoCupom?.Trim().Replace("\0", ""); //Obs.: Evita o carácter nulo 
            // Text-only options get zero quantity limits, and the product detail code is left as
            // it is on dest.
            dest.QTDMIN = 0;
            dest.QTDMAX = 0;
            dest.MULTIPLODE = 0;
        }

        public static void Map(this OpcaoProdutoDto source, WIZARDOPCOES dest)
        {
            dest.CODIGOPRODUTODETALHE = source.CodigoProdutoDetalhe;
            // Product options blank both observation fields; the question code is not set here, so
            // the caller must set it.
            dest.OBSERVACAO = "";
            dest.OBSERVACAOCUPOM = "";

            dest.QTDMIN = source.QtdMin;
            dest.QTDMAX = source.QtdMax;
            dest.MULTIPLODE = source.MultiploDe;

            dest.PRECOPROMO = source.PrecoPromo;
        }

        /// <summary>
        /// Overlays a stored option onto a selection model. A model built by MapToSelecaoModel
        /// starts unadded with limits 1/1/1; this call marks it added and replaces those limits
        /// with the saved ones.
        /// </summary>
        public static void Map(this WIZARDOPCOES source, OpcaoProdutoSelecaoModel dest)
        {
            dest.Adicionado = true;
            dest.QtdMin = source.QTDMIN;
            dest.QtdMax = source.QTDMAX;
            dest.MultiploDe = source.MULTIPLODE;
            dest.PrecoPromo = source.PRECOPROMO;
        }

        public static OpcaoCadastroModel MapToCadastroModel(this WIZARDOPCOES source)
        {
            var opcaoModel = new OpcaoCadastroModel
            {
                Codigo = source.CODIGO,
                CodigoProdutoDetalhe = source.CODIGOPRODUTODETALHE,
                Observacao = source.OBSERVACAO,
                ObservacaoCupom = source.OBSERVACAOCUPOM,
                QtdMin = source.QTDMIN,
                QtdMax = source.QTDMAX,
                MultiploDe = source.MULTIPLODE,
                PrecoPromo = source.PRECOPROMO

            };

            // Observation-only options have no product detail, so product type, name and sale
            // price keep their defaults. When the code is set, PRODUTODETALHE and its PRODUTOS
            // must be non-null or this throws NullReferenceException.
            if (source.CODIGOPRODUTODETALHE.HasValue)
            {
                opcaoModel.CodigoProdutoTipo = source.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO;
                opcaoModel.NomeProduto = source.PRODUTODETALHE.NomeExtendidoTamanho;
                opcaoModel.PrecoVenda = source.PRODUTODETALHE.PRECOVENDA;
            }

            return opcaoModel;
        }


        public static OpcaoProdutoSelecaoModel MapToSelecaoModel(this PRODUTODETALHE source)
        {
            // Codigo takes the parent product's code, while CodigoProdutoDetalhe takes the
            // detail's own code. PRODUTOS and its ETIQUETAS must be non-null, or the initializer
            // throws.
            var opcaoModel = new OpcaoProdutoSelecaoModel()
            {
                //Informações do Produto
                Codigo = source.PRODUTOS.CODIGO,
                CodigoProdutoDetalhe = source.CODIGO,
                Nome = source.PRODUTOS.NOME,
                NomeExtendido = source.NomeExtendido,
                Categoria = source.PRODUTOS.ETIQUETAS.DESCRICAO,
                PrecoVenda = source.PRECOVENDA,

                //Estado da Opção
                Selecionado = false,
                Adicionado = false,

                //Validações para ficha
                QtdMin = 1,
                QtdMax = 1,
                MultiploDe = 1
            };

            return opcaoModel;
        }
    }
}
