/*
 * Contract for getting a token string from an OpenDeliveryConfig, checking its credentials into an
 * IExecutionResponse, and looking up a config by sub-provider id.
 */
using DeliveryIntegration.Domain.Models.OpenDelivery;
using Consumer.CommonObjects.Responses;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryAuthService
    {
        Task<string> GetTokenAsync(OpenDeliveryConfig openDeliveryConfig);

        Task<IExecutionResponse> ValidarCredenciaisAsync(OpenDeliveryConfig openDeliveryConfig);

        OpenDeliveryConfig GetConfig(short subProviderId);
    }
}
