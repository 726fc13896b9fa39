/*
 * Contract for the operations that talk to delivery platforms about integrated orders: reading new
 * events, confirming, changing status, cancelling, and requesting, tracking or cancelling
 * couriers. Most methods take the hub's ORDERINTEGRATION id or the local order code, not the
 * platform's id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;

namespace DeliveryIntegration.Domain.Interfaces.Services.IntegrationOrder
{
    /// <summary>
    /// The integrated orders on the delivery platforms: their events, confirmation, status,
    /// cancellation and the platform's couriers.
    /// </summary>
    public interface IIntegrationOrderService
    {
        /// <summary>
        /// subProvider picks the Open Delivery logistics partner whose events are read; its value
        /// is sent as text in the events' sourceID.
        /// </summary>
        Task<List<EventoModel>> ReceberEventos(short providerId, OpenDeliveryOriginProvider? subProvider);
        /// <summary>
        /// orderLocalId is nullable, so an order can be confirmed before a local order is linked to
        /// it.
        /// </summary>
        Task<StatusChangeResult> ConfirmarPedido(int orderIntegrationId, int? orderLocalId, int localUserId, string machine);
        /// <summary>True when the platform accepted the cancellation request.</summary>
        Task<bool> SolicitarCancelamentoPedido(int orderIntegrationId, SolicitacaoCancelamentoParam param);
        Task<StatusChangeResult> AlterarStatusPedidoComResultado(OrderStatus status, int orderIntegrationId);
        Task<List<CancellationType>> ListaCodigosCancelamentos(int orderIntegrationId);
        /// <summary>
        /// Takes coordinates, whereas the overload below finds the position from the local order.
        /// </summary>
        Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(OrderOriginProvider provider, double latitude, double longitude);
        Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(OrderOriginProvider provider, int localOrderId, OpenDeliveryOriginProvider? subProvider);
        /// <summary>True when the platform's courier was cancelled.</summary>
        Task<bool> CancelarEntregador(OrderOriginProvider provider, int orderIntegrationId);
        Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregaDelivery(OrderOriginProvider provider, PedidoEntregaModel order, LogSobDemandaModel log);
        Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregador(OrderOriginProvider provider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento, LogSobDemandaModel log, OpenDeliveryOriginProvider? subProvider);
        Task<Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels.RastreamentoPedidoResponseModel> RastrearPedido(OrderOriginProvider provider, int localOrderId);
    }
}
