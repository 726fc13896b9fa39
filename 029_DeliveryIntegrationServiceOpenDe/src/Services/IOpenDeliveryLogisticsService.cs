/*
 * Declares the contract for an Open Delivery logistics integration. It covers polling provider
 * events, quoting and requesting or cancelling a courier for a local order, importing a delivery
 * as an integrated order, converting delivery details into the local order model, and changing an
 * integrated order's status.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Response;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery.Services
{
    public interface IOpenDeliveryLogisticsService
    {
        /// <summary>
        /// The provider is nullable here, and the implementation throws when no provider is given.
        /// </summary>
        Task<ListResponse<EventoModel>> ReceberEventosAsync(OpenDeliveryOriginProvider? openDeliveryProvider);
        Task<LiberacaoDeliveryModel> ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId);
        Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento);
        Task<bool> CancelarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId);
        int? CriarPedido(DeliveryDetailsResponse pedidoOpenDelivery, PedidoModel pedidoConsumer, CriarPedidoParam param);
        PedidoModel ConverterPedidoOpenDeliveyEmPedidoConsumer(DeliveryDetailsResponse orderDetails);
        Task<IExecutionResponse> AlterarStatusPedidoAsync(int orderIntegrationID, OrderStatusChangeParam entidade);
    }
}
