/*
 * Base for provider services, keeping an optional logger and a fixed ProviderId of 11.
 */
using Consumer.CommonObjects.Logging;

namespace DeliveryIntegration.Service.Keeta.Services;

public abstract class KeetaBaseService
{
    protected readonly ILogger? _logger;
    public short ProviderId => 11;

    public KeetaBaseService(ILogger? logger)
    {
        this._logger = logger;
    }
}
