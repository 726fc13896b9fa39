/*
 * Declares a parameterless use case that returns categories together with their products.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.UseCases.Catalog.Categories;

public interface IGetCategoriesWithProductsUseCase
{
    Task<Contracts.Responses.Catalog.Categories.CategoriesWithProductsResponse> Execute();
}
