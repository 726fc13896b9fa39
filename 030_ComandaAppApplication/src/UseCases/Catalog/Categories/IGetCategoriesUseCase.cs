/*
 * Declares a parameterless use case that returns the catalog categories response.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;

namespace ComandaApp.Application.UseCases.Catalog.Categories;

public interface IGetCategoriesUseCase
{
    Task<CategoriesResponse> Execute();
}
