/*
 * Base for the Open Delivery services: it holds the shared logger, the log context name and a
 * provider id that subclasses use as a settings key.
 */
using Consumer.CommonObjects.Logging;

namespace DeliveryIntegration.Service.OpenDelivery.Services
{
    public abstract class BaseService
    {
        protected readonly ILogger _logger;
        protected readonly string _logContext;
        protected short providerId = 10;

        public BaseService(ILogger logger, string logContext)
        {
            _logger = logger;
            _logContext = logContext;
        }
    }
}
