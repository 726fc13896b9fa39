/*
 * Returns category DTOs for a sales platform and a category type string.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Catalog.Interfaces;

public interface ICategoryService
{
    Task<List<CategoryResponseDto>> GetCategories(SalesPlatform platform, string type);
}
