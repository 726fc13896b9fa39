/*
 * Describes a loggable hub service with writable database settings and service factory.
 */
using Consumer.CommonObjects.Logging;

namespace Consumer.ServiceAbstractions.Services
{
    public interface IHubService : ILoggable
    {
        DbAccessSettings DbSettings { get; set; }
        IServiceFactory Factory { get; set; }
    }
}
