/*
 * Holds a settable logger and unit options shared by service implementations.
 */
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;

namespace Consumer.Services.Infra
{
    public interface IServiceUnit
    {
        ILogger Logger { get; set; }

        IUnitOptions Options { get; set; }
    }
}
