using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Service.OrderIntegrationHub.Models.Events;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OrderIntegrationHub
{
    /// <summary>
    /// API do hub de pedidos: eventos pendentes de uma loja, confirmação de evento e cadastro das
    /// lojas nos serviços de logística.
    /// </summary>
    public interface IOrderIntegrationApiService
    {
        Task<SendResult> GetEventsAsync(GetEventsParam param);
        Task<SendResult> ConfirmEventAsync(ConfirmEventParam param);
        Task<SendResult> SaveMerchantAsync(MerchantDto merchant);
        Task<SendResult> RemoveMerchantAsync(MerchantDto merchant);
    }
}
