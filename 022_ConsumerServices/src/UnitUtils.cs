/*
 * Builds IUnitOptions from database settings. A null or empty connection string raises
 * RuleValidationException before UnitOptions is created and given the logger. A null dbSettings
 * throws NullReferenceException at that check.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using Consumer.Services.Infra;
using Consumer.ServiceAbstractions.Services;
using System;
using System.Transactions;

namespace Consumer.Services
{
    public static class UnitUtils
    {
        public static IUnitOptions Create(ILogger logger, DbAccessSettings dbSettings)
        {
            if (string.IsNullOrEmpty(dbSettings.ConnectionString))
                throw new RuleValidationException("String de conexão não definida");

            var result = new UnitOptions(dbSettings) { Logger = logger };
            return result;
        }
    }
}
