/*
 * Lists the products for the MobileCommand sales platform, optionally filtered by category, and
 * returns them with their count.
 */
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Products;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.UseCases.Catalog.Products;

public class GetProductsUseCase : IGetProductsUseCase
{
    private readonly IProductService _productService;

    public GetProductsUseCase(IProductService productService)
    {
        _productService = productService;
    }

    public async Task<ProductsResponse> Execute(int? categoryId = null)
    {
        // A category id of zero or below is replaced by null, which is the same as giving no
        // category filter, so it is not rejected.
        if (categoryId is { } id && id <= 0)
        {
            categoryId = null;
        }

        var products = await _productService.ListProductsAsync(SalesPlatform.MobileCommand, categoryId);
        return new ProductsResponse
        {
            Products = products,
            TotalCount = products.Count
        };
    }
}
