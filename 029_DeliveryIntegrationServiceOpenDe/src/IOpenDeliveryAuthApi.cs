/*
 * Contract for requesting an access token from a provider with client credentials, returning the
 * raw SendResult; cancellation is optional.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using System.Threading;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryAuthApi
    {
        Task<SendResult> GetTokenAsync(OpenDeliveryOriginProvider provider, string clientId, string clientSecret, CancellationToken cancellationToken = default);
    }
}
