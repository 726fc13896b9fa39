namespace ComandaApp.Domain.Enums
{
    // Categorias de cache disponíveis no sistema
    public enum CacheCategory
    {
        /// <summary>
        /// Numeric values may be stored or sent, so keep them stable.
        /// </summary>
        Products = 0,
        Categories = 1,
        ProductDetails = 2,
        ProductImages = 3
    }
}
