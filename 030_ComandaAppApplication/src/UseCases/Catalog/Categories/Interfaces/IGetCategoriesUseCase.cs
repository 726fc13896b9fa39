/*
 * Contract that asynchronously returns the category list and takes no filter or other input.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;

namespace ComandaApp.Application.UseCases.Catalog.Categories.Interfaces
{
    public interface IGetCategoriesUseCase
    {
        Task<CategoriesResponse> GetCategories();
    }
}
