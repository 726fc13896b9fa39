/*
 * Contract returning a product's image. The product id defaults to zero when callers omit it.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Interfaces
{
    public interface IGetProductImageUseCase
    {
        Task<ProductImageResponse> GetProductImage(int productId = default);
    }
}
