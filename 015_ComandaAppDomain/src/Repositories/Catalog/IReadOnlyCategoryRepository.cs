/*
 * Reads ProductTag records as categories, filtered by a type string.
 */
using ComandaApp.Domain.Entities;
 

namespace ComandaApp.Domain.Repositories.Catalog;

public interface IReadOnlyCategoryRepository
{
    Task<List<ProductTag>> GetCategoriesAsync(string type);
}
