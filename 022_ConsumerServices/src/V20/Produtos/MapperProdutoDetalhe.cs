/*
 * Projects a product detail entity into three sale-oriented shapes. Each method takes a generic
 * MapObject copy, then explicitly assigns fields whose names differ or that come from the related
 * PRODUTOS and PRODUTOTAMANHO records. Those navigations must be populated before calling.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Produtos
{
    public static class MapperProdutoDetalhe
    {
        public static ProdutoVendaDto Map(this PRODUTODETALHE source)
        {
            ProdutoVendaDto dest = source.MapObject<ProdutoVendaDto>();

            return dest;
        }

        public static ProdutoTamanhoVendaViewModel MapTamanhoVenda(this PRODUTODETALHE source)
        {
            ProdutoTamanhoVendaViewModel dest = source.MapObject<ProdutoTamanhoVendaViewModel>();

            // These assignments run after MapObject, so they take precedence over whatever it set
            // for the same properties.
            dest.CodigoProduto = source.CODIGOPRODUTO;
            dest.CodigoProdutoDetalhe = source.CODIGO;
            dest.PrecoVenda = source.PRECOVENDA;
            dest.NomeProduto = source.PRODUTOS.NOME;
            dest.CodigoTamanho = source.PRODUTOTAMANHO.CODIGO;
            dest.DescricaoTamanho = source.PRODUTOTAMANHO.DESCRICAO;
            dest.SiglaTamanho = source.PRODUTOTAMANHO.SIGLA;
            dest.QtdMaximaPartes = source.PRODUTOTAMANHO.QTDMAXIMAPARTES;

            return dest;
        }

        public static ProdutoDetalheVendaViewModel MapToProdutoDetalheVenda(this PRODUTODETALHE source)
        {
            ProdutoDetalheVendaViewModel dest = source.MapObject<ProdutoDetalheVendaViewModel>();

            dest.Nome = source.NomeExtendido;
            dest.CodigoCategoria = source.PRODUTOS.CODIGOETIQUETA;
            // Value throws InvalidOperationException when the product has no type code; otherwise
            // the integer is cast straight to ProdutoTipos, and C# does no range check on that
            // cast.
            dest.Tipo = (CALVONO.Common.ProdutoTipos)source.PRODUTOS.CODIGOPRODUTOTIPO.Value;
            dest.PorKgOuLt = source.PRODUTOS.PorKgOuLt;
            dest.PrecoVenda = source.PRECOVENDA;

            return dest; 
        }
    }
}
