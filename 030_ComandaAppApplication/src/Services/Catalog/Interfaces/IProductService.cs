/*
 * Catalog queries: products for a platform with an optional category filter, categories with their
 * products for a platform and type, and the details of one product and product detail, which may
 * be null.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Catalog.Interfaces;

public interface IProductService
{
    Task<List<ProductResponse>> ListProductsAsync(SalesPlatform platform, int? categoryId = null);
    Task<CategoriesWithProductsResponse> GetCategoriesWithProductsAsync(SalesPlatform platform, string type);
    Task<ProductDetailsResponse?> GetProductDetailsAsync(int productId, int productDetailId);
}
