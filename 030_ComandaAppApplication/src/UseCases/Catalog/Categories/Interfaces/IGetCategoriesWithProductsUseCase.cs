/*
 * Contract that asynchronously returns categories together with their products and takes no
 * parameters.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;

namespace ComandaApp.Application.UseCases.Catalog.Categories.Interfaces
{
    public interface IGetCategoriesWithProductsUseCase
    {
        Task<CategoriesWithProductsResponse> GetCategoriesWithProducts();
    }
}
