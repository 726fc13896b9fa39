/*
 * Lists categories for a sales platform, filtered by a type string.
 */
using ComandaApp.Contracts.Responses.Catalog.Categories;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.Services.Catalog.Interfaces;

public interface ICategoryService
{
    Task<List<CategoryResponse>> GetCategories(SalesPlatform platform, string type);
}
