/*
 * Provides a logger and a database service creator whose options argument, unlike
 * IServiceFactory's, is required.
 */
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services.Geral;

namespace Consumer.ServiceAbstractions.Services
{
    public interface IInfraServiceFactory
    {
        ILogger Logger { get; }
        IDbService CriarDbService(IUnitOptions options);
    }
}
