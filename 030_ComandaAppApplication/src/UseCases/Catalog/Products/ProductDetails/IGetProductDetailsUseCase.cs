/*
 * Fetches product details identified by both a product id and a product detail id.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.ProductDetails;

public interface IGetProductDetailsUseCase
{
    Task<ProductDetailsResponse> Execute(
        int productId,
        int productDetailId);
}
