/*
 * Extension methods that turn product-related entities into display and sale models. Each one
 * starts from the generic copy made by MapObject, then sets by hand the fields whose names differ
 * or whose values come from related entities.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperInfo
    {
        #region Mapear Exibicao

        /// <summary>
        /// These MapExibicao overloads produce the Chave/Descricao pair used for selection lists.
        /// For a product detail, the description is the parent product's extended name.
        /// </summary>
        public static ItemExibicaoInt32 MapExibicao(this ETIQUETAS source)
        {
            var obj = source.MapObject<ItemExibicaoInt32>();
            obj.Chave = source.CODIGO;
            obj.Descricao = source.DESCRICAO;
            return obj;
        }

        public static ItemExibicaoInt32 MapExibicao(this OBSERVACOES source)
        {
            var obj = source.MapObject<ItemExibicaoInt32>();
            obj.Chave = source.CODIGO;
            obj.Descricao = source.DESCRICAO;
            return obj;
        }

        public static ItemExibicaoInt32 MapExibicao(this PRODUTODETALHE source)
        {
            var obj = source.MapObject<ItemExibicaoInt32>();
            obj.Chave = source.CODIGO;
            obj.Descricao = source.PRODUTOS.NomeExtendido;
            return obj;
        }

        #endregion

        /// <summary>
        /// Sigla, Tamanho and QuantidadeMaximaPartes are read from PRODUTOTAMANHO only when the
        /// product is PERSONALIZAVEL; otherwise they become null, null and 0.
        /// </summary>
        public static ProdutoDetalheVendaViewModel MapDetalheVenda(this PRODUTODETALHE source)
        {
            var obj = source.MapObject<ProdutoDetalheVendaViewModel>();
            obj.CodigoProduto = source.CODIGOPRODUTO;
            obj.NomeExtendido = source.NomeExtendido;
            obj.NomeExtendidoTamanho = source.NomeExtendidoTamanho;
            obj.Nome = source.PRODUTOS.NOME;
            obj.Sigla = source.PRODUTOS.PERSONALIZAVEL ? source.PRODUTOTAMANHO.SIGLA : null;
            obj.Tamanho = source.PRODUTOS.PERSONALIZAVEL ? source.PRODUTOTAMANHO.DESCRICAO : null;
            obj.CodigoCategoria = source.PRODUTOS.CODIGOETIQUETA;
            obj.QuantidadeMaximaPartes = source.PRODUTOS.PERSONALIZAVEL ? source.PRODUTOTAMANHO.QTDMAXIMAPARTES : 0;
            obj.Tipo = (ProdutoTipos)source.PRODUTOS.CODIGOPRODUTOTIPO;
            // The null-conditional makes a detail without a size give null here.
            obj.CodigoProdutoPersonalizado = source.PRODUTOTAMANHO?.CODIGOPRODUTOPERSONALIZADO;
            obj.NomeProdutoPersonalizado = source.TipoProdutoPersonalizado;
            obj.CodigoTamanho = source.CODIGOPRODUTOTAMANHO;
            obj.PorKgOuLt = source.PRODUTOS.PorKgOuLt;
            // CodigoProduto is assigned again here from the parent product, and this later value
            // is the one returned.
            obj.CodigoProduto = source.PRODUTOS.CODIGO;
            obj.CodigoPersonalizado = source.PRODUTOS.CODIGOPERSONALIZADO;
            obj.Descricao = source.PRODUTOS?.DESCRICAO;
            obj.Totem = source.TOTEM;
            return obj;
        }

        #region Mapear Exibicao

        /// <summary>
        /// Relies on MapObject alone, with no fields set by hand.
        /// </summary>
        public static TaxaEntregaModel MapExibicao(this TAXAENTREGA source)
        {
            return source.MapObject<TaxaEntregaModel>();
        }

        #endregion
    }
}
