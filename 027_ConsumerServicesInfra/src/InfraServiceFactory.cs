/*
 * Creates service objects wired to a logger and to unit options. The constructor builds one
 * default UnitOptions from the settings, and each CriarDbService call makes a new DbService that
 * uses either the caller's options or that default.
 */
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.Services.Infra
{
    public class InfraServiceFactory : IInfraServiceFactory
    {
        public ILogger Logger { get; private set; }
        public DbAccessSettings DbSettings { get; private set; }

        private readonly IUnitOptions options;

        public InfraServiceFactory(ILogger logger, DbAccessSettings dbSettings)
        {
            this.Logger = logger;
            this.DbSettings = dbSettings;
            // Must run after both properties are set, because CreateUnitInternal reads DbSettings
            // and Logger.
            this.options = CreateUnitInternal();
        }

        private UnitOptions CreateUnitInternal()
        {
            var result = new UnitOptions(DbSettings);
            result.Logger = Logger;
            return result;
        }

        protected T CriarUnitService<T>(IUnitOptions options) where T : IServiceUnit, new()
        {
            // A null argument falls back to the default, so every service created that way shares
            // one UnitOptions. Logger is always the factory's, even when the caller supplies
            // options.
            IUnitOptions opt = options ?? this.options;
            T result = new T();
            result.Logger = this.Logger;
            result.Options = opt;
            return result;
        }
        public IDbService CriarDbService(IUnitOptions options)
        {
            return CriarUnitService<DbService>(options);
        }
    }
}
