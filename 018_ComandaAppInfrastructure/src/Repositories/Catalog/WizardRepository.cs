/*
 * Loads a single wizard option by id together with its product detail and that detail's product,
 * without tracking. Options whose DeleteDate is set are skipped, and the method returns null when
 * nothing matches.
 */
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Catalog;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Catalog
{
    /// <summary>
    /// Read-only data access for <see cref="WizardOption"/> (EF Core). Loads the
    /// WizardOption → ProductDetail → Product chain. No UnitOfWork/write.
    /// </summary>
    public class WizardRepository : IReadOnlyWizardRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public WizardRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<WizardOption?> GetWizardOptionByIdAsync(int optionId)
        {
            // This query filters only the option on DeleteDate and adds no delete filter for the
            // included ProductDetail or Product. Because of AsNoTracking, edits to the returned
            // graph are not saved by this context.
            return await _dbContext.WizardOptions
                                    .Include(wo => wo.ProductDetail)
                                        .ThenInclude(pd => pd.Product)
                                    .Where(wo => wo.Id == optionId && wo.DeleteDate == null)
                                    .AsNoTracking()
                                    .FirstOrDefaultAsync();
        }
    }
}
