/*
 * Fetches product details by product id and product detail id, forwarding both ids to the product
 * service and returning its response as is.
 */
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Products;

namespace ComandaApp.Application.UseCases.Catalog.Products.ProductDetails;

public class GetProductDetailsUseCase(IProductService productService) : IGetProductDetailsUseCase
{
    private readonly IProductService _productService = productService;

    public async Task<ProductDetailsResponse> Execute(int productId, int productDetailId)
    {
        return await _productService.GetProductDetailsAsync(productId, productDetailId);
    }
}
