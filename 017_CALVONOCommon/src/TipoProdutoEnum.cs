namespace CALVONO.Common
{
    /// <summary>
    /// Legacy product type codes (PRODUTOS.CODIGOPRODUTOTIPO) that <see cref="ProdutoTipos"/> does not name.
    /// </summary>
    public enum TipoProdutoEnum
    {
        /// <summary>Old online-store category rows kept as products; never published.</summary>
        CategoriaEcommerce = 7
    }
}
