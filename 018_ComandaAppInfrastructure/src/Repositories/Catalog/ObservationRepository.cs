/*
 * Looks up observations linked to a category tag through their TagObservations rows, either as a
 * list limited to given descriptions or as a single match. Results are untracked.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Catalog;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Catalog;

public class ObservationRepository(ConsumerDbContext dbContext) : IReadOnlyObservationRepository
{
    private readonly ConsumerDbContext _dbContext = dbContext;

    public async Task<List<Observation>> GetObservationsByCategoryAsync(int categoryId, string[] descriptions)
    {
        return await _dbContext.Observations
            .AsNoTracking()
            .Where(x => 
                x.TagObservations.Any(o => o.TagId == categoryId) && 
                descriptions.Contains(x.Description)
            )
            .ToListAsync();
    }

    public async Task<Observation?> GetObservationByIdAsync(int codCategory, string description)
    {
        // Returns null when no observation has both the tag and the description. If several match,
        // the first row the database returns is used.
        return await _dbContext.Observations
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.TagObservations.Any(o => o.TagId == codCategory) && x.Description == description);
    }
}
