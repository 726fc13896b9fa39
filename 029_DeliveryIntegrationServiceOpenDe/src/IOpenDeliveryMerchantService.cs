/*
 * Merchant-side contract: two methods act on a MerchantDto and return an ExecutionResponse, while
 * ValidarCredenciaisAsync takes an OpenDeliveryConfig and returns the IExecutionResponse
 * interface.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryMerchantService
    {
        Task<ExecutionResponse> EnviarMerchantAsync(MerchantDto merchant);
        Task<ExecutionResponse> RemoverMerchantAsync(MerchantDto merchant);
        Task<IExecutionResponse> ValidarCredenciaisAsync(OpenDeliveryConfig config);
    }
}
