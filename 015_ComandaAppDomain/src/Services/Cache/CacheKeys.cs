/*
 * Builds the string keys for cached catalog data. Each key starts with a prefix that
 * CacheService's wildcard patterns match when a category is cleared, so changing a prefix changes
 * which entries a clear removes.
 */
namespace ComandaApp.Domain.Services.Cache;

public static class CacheKeys
{
    public static string Categories() => "categories_all";

    public static string CategoriesWithProducts() => "categories_with_products_all";
    
    public static string Products(int? categoryId = null) => categoryId.HasValue 
        ? $"products_{categoryId}" 
        : "products_all";
        
    /// <summary>
    /// A null category becomes 0 and the bools print as "True" or "False", so AllProducts() yields
    /// "all_products_0_True_True".
    /// </summary>
    public static string AllProducts(int? categoryId = null, bool includeObservations = true, bool includeComplements = true) 
        => $"all_products_{categoryId ?? 0}_{includeObservations}_{includeComplements}";

    public static string ProductDetails(int productId, int productDetailId) => $"product_{productId}_details_{productDetailId}";

    public static string ProductImage(int productId) => $"product_image_{productId}";
}
