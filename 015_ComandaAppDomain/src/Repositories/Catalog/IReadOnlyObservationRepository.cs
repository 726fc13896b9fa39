/*
 * Reads Observation records for a category, either one matching a description or many matching any
 * of several descriptions.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Catalog;

public interface IReadOnlyObservationRepository
{
    Task<Observation?> GetObservationByIdAsync(int codCategory, string description);
    Task<List<Observation>> GetObservationsByCategoryAsync(int categoryId, string[] descriptions);
}
