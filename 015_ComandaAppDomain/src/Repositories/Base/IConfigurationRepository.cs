/*
 * Reads configuration values by string key, as a boolean or a decimal.
 */
namespace ComandaApp.Domain.Repositories.Base;

public interface IConfigurationRepository
{
    Task<bool> GetBoolValueAsync(string key);
    Task<decimal> GetIntValueAsync(string key);
}
