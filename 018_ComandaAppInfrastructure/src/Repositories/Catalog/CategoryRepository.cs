/*
 * Reads the product tags of one type that have no DeleteDate, untracked, ordered by Order and then
 * by Description.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Catalog;

public class CategoryRepository(ConsumerDbContext dbContext) : IReadOnlyCategoryRepository
{
    private readonly ConsumerDbContext _dbContext = dbContext;

    public async Task<List<ProductTag>> GetCategoriesAsync(string type)
    {
        return await _dbContext.ProductTags
            .AsNoTracking()
            .Where(tag => tag.Type == type && tag.DeleteDate == null)
            .OrderBy(tag => tag.Order)
            .ThenBy(tag => tag.Description)
            .ToListAsync();
    }
}
