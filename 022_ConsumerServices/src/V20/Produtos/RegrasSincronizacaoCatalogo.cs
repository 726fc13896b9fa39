using System.Linq;
using CALVONO.Common;

namespace Consumer.Services.V20.Produtos
{
    /// <summary>
    /// Regras puras da rotina de sincronizacao de catalogo, isoladas da persistencia para testes.
    /// </summary>
    internal static class RegrasSincronizacaoCatalogo
    {
        /// <summary>Tipos de categoria publicaveis — <see cref="CALVONO.Common.TiposCategoria"/> exceto e-commerce.</summary>
        public static readonly string[] TiposCategoriaPublicaveis = new[]
        {
            TiposCategoria.Produtos,
            TiposCategoria.Complementos,
            TiposCategoria.Insumos,
        };

        /// <summary>Tipos de produto legados que nao devem ser publicados.</summary>
        public static readonly int[] TiposProdutoNaoPublicaveis =
            new[] { (int)TipoProdutoEnum.CategoriaEcommerce };

        /// <summary>
        /// Only product, add-on and ingredient category tags may be published; matching is exact
        /// and case-sensitive, so a null or differently cased tipo returns false.
        /// </summary>
        public static bool PermitePublicarEtiqueta(string tipo)
        {
            return TiposCategoriaPublicaveis.Contains(tipo);
        }

        /// <summary>
        /// A product with no type code is never published, and the legacy online-store category
        /// type is excluded.
        /// </summary>
        public static bool PermitePublicarProduto(int? codProdutoTipo)
        {
            return codProdutoTipo.HasValue && !TiposProdutoNaoPublicaveis.Contains(codProdutoTipo.Value);
        }
    }
}
