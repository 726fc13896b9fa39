/*
 * Lists the categories for the mobile command platform with type "P" and wraps them with that same
 * type and a count taken from the returned list.
 */
using ComandaApp.Application.Services.Catalog.Interfaces;
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.UseCases.Catalog.Categories;

public class GetCategoriesUseCase(ICategoryService categoryService) : IGetCategoriesUseCase
{
    private readonly ICategoryService _categoryService = categoryService;

    public async Task<CategoriesResponse> Execute()
    {
        var result = await _categoryService.GetCategories(SalesPlatform.MobileCommand, "P");
        return new CategoriesResponse
        {
            Categories = result,
            Type = "P",
            TotalCount = result.Count
        };
    }
}
