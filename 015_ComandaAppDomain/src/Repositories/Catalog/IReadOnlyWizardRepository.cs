/*
 * Fetches one WizardOption by id, returning a nullable result.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Catalog;

public interface IReadOnlyWizardRepository
{
    Task<WizardOption?> GetWizardOptionByIdAsync(int wizardOptionId);
}
