/*
 * Reads configuration values stored as text under a parameter key and converts them to bool or
 * decimal. Both methods run the same query: filter Configurations by Parameter, project Value and
 * take the first match. When no row matches, they return false or 0 rather than failing.
 */
using ComandaApp.Infrastructure.Persistence.Context;
using ComandaApp.Domain.Repositories.Base;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Base
{
    public class ConfigurationRepository : IConfigurationRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public ConfigurationRepository(ConsumerDbContext dbContext){ 
            _dbContext = dbContext; 
        }

        /// <summary>
        /// Metodo para obter um valor de configuração em boolean
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<bool> GetBoolValueAsync(string key)
        {
            var value = await _dbContext.Configurations
                                        .Where(c=> c.Parameter == key)
                                        .Select(c=> c.Value)
                                        .FirstOrDefaultAsync();
            // A missing key counts as false, not as an error.
            if (value == null) return false;

            // Uppercasing makes the match case-insensitive: "sim" becomes "SIM" and gives true,
            // while "N", "0" or "1" all give false.
            var valueStr = value.ToString()?.ToUpper();
            return valueStr == "TRUE" || valueStr == "S" || valueStr == "SIM";
        }

        /// <summary>
        /// Metodo para obter um valor de configuração em int
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<decimal> GetIntValueAsync(string key)
        {
            var value = await _dbContext.Configurations
                                        .Where(c=> c.Parameter == key)
                                        .Select(c=> c.Value)
                                        .FirstOrDefaultAsync();
            // A missing key gives zero.
            if (value == null) return 0;
            // Text that is not a number makes decimal.Parse throw, so a stored value such as "abc"
            // fails the call instead of giving 0.
            return decimal.Parse(value.ToString()!);
        }
    }
}
