/*
 * Fetches a product image response; productId defaults to 0 when omitted.
 */
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.Images;

public interface IGetProductImageUseCase
{
    Task<ProductImageResponse> Execute(
        int productId = 0);
}
