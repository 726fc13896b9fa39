/*
 * Registers a retrying execution strategy for the FirebirdSql.Data.FirebirdClient provider: 3
 * retries, with delays capped at 2 seconds.
 */
using System;
using System.Data.Entity;

namespace Consumer.Db.Firebird.EF.Patterns
{
    internal class CustomFbDBConfiguration : DbConfiguration
    {
        public CustomFbDBConfiguration()
        {
            SetExecutionStrategy(
                "FirebirdSql.Data.FirebirdClient",
                () => new CustomFbExecutionStrategy(3, TimeSpan.FromSeconds(2.0)));
        }
    }
}
