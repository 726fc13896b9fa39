/*
 * Maps product size entities to and from several models, and also maps a product detail into the
 * model used when listing products tied to a size. There are two entity-update overloads. The
 * TamanhoInfoViewModel overload delegates to CopyPropertiesTo, while the ProdutoTamanhoDto
 * overload writes exactly four fields and never touches CODIGO.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperProdutoTamanho
    {
        public static TamanhoInfoViewModel Map(this CALVONO.Consumer.Data.Entities.PRODUTOTAMANHO source) =>
            source.MapObject<TamanhoInfoViewModel>();

        public static void Map(this TamanhoInfoViewModel source, CALVONO.Consumer.Data.Entities.PRODUTOTAMANHO dest) =>
            source.CopyPropertiesTo(dest);

        public static void Map(this ProdutoTamanhoDto source, CALVONO.Consumer.Data.Entities.PRODUTOTAMANHO dest)
        {
            dest.CODIGOPRODUTOPERSONALIZADO = source.CodigoProdutoPersonalizado;
            dest.DESCRICAO = source.Descricao;
            dest.SIGLA = source.Sigla;
            dest.QTDMAXIMAPARTES = source.QtdMaximaPartes;
        }

        /// <summary>
        /// Assigns each property by hand instead of using MapObject, so only these five values are
        /// carried over.
        /// </summary>
        public static ProdutoTamanhoModel MapToModel(this CALVONO.Consumer.Data.Entities.PRODUTOTAMANHO source) =>
            new ProdutoTamanhoModel
            {
                Codigo = source.CODIGO,
                CodigoProdutoPersonalizado = source.CODIGOPRODUTOPERSONALIZADO,
                Descricao = source.DESCRICAO,
                Sigla = source.SIGLA,
                QtdMaximaPartes = source.QTDMAXIMAPARTES
            };

        public static ProdutoVinculadoTamanhoModel MapToVinculadoModel(this CALVONO.Consumer.Data.Entities.PRODUTODETALHE source) =>
            new ProdutoVinculadoTamanhoModel
            {
                CodigoProdutoDetalhe = source.CODIGO,
                NomeProduto = source.PRODUTOS.NOME,
                PrecoVenda = source.PRECOVENDA,
                StatusVenda = !source.DATAPAUSADO.HasValue
            };
    }
}
