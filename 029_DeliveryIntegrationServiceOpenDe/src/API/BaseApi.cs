/*
 * Abstract base for the OpenDelivery API clients, holding the web request service their HTTP calls
 * go through.
 */
using DeliveryIntegration.Domain.Interfaces.Services;

namespace DeliveryIntegration.Service.OpenDelivery.API
{
    public abstract class BaseApi
    {
        protected readonly IWebRequestService _requestService;
        public BaseApi(IWebRequestService requestService)
        {
            _requestService = requestService;
        }
    }
}
