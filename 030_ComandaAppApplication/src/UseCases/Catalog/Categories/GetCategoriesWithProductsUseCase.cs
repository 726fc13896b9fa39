/*
 * Returns the categories with their products for the mobile command platform and type "P", passing
 * the product service's response through unchanged.
 */
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.UseCases.Catalog.Categories;

public class GetCategoriesWithProductsUseCase(IProductService productService) : IGetCategoriesWithProductsUseCase
{
    private readonly IProductService _productService = productService;

    public async Task<CategoriesWithProductsResponse> Execute()
    {
        return await _productService.GetCategoriesWithProductsAsync(SalesPlatform.MobileCommand, "P");
    }
}
