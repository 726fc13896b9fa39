/*
 * Product catalog service: lists products per platform and optional category, groups categories
 * with their products, and returns one product detail by product and detail ids.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Catalog.Interfaces;

public interface IProductService
{
    Task<List<ProductResponseDto>> ListProductsAsync(SalesPlatform platform, int? categoryId = null);

    Task<CategoriesWithProductsResponseDto> GetCategoriesWithProductsAsync(SalesPlatform platform, string type);

    Task<ProductDetailResponseDto> GetProductDetailAsync(int productId, int productDetailId);
}
