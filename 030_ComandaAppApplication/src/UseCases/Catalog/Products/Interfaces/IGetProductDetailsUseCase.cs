/*
 * Contract returning one product's details, found by both a product id and a product detail id.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Interfaces
{
    public interface IGetProductDetailsUseCase
    {
        Task<ProductDetailsResponse> GetProductDetails(int productId, int productDetailId);
    }
}
