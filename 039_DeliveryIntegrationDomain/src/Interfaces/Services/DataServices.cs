using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using System.Collections.Generic;

namespace DeliveryIntegration.Domain.Interfaces.Services
{
    /// <summary>
    /// Leituras e acertos locais dos pedidos integrados (sem chamar as plataformas).
    /// </summary>
    public interface IIntegrationOrderDataService
    {
        List<OrderIntegration> ListaOrderIntegration(short providerId, StatusOrderIntegration status);
        /// <summary>Pedidos do provider ainda não integrados ao pedido local.</summary>
        List<OrderIntegration> ListarPedidosPendentes(short providerId);
        OrderIntegration SelectWithIncludes(int orderIntegrationId);
        OrderIntegration SelectPorPedido(int localOrderId);
        OrderIntegration SelectPorPedidoWithIncludes(int localOrderId);
        OrderIntegration SelectPorPedidoWithProvider(int localOrderId);
        OrderIntegration SelectPorPedidoWithFaultItems(int localOrderId);
        StatusOrderIntegration ObterUltimoPedidoStatus(int orderIntegrationId);
        bool ResolverPedido(int orderIntegrationId);
        bool RevisarFaultItem(int localOrderId, int faultItemId);
        bool DesfazerAtendimentoPedido(int localOrderId, int orderIntegrationId);
        bool ConfirmarPedidoSemNotificarProvider(int orderIntegrationId, int localOrderId, int localUserId, string machine);
    }

    /// <summary>
    /// Leituras das entregas solicitadas a parceiros de logística.
    /// </summary>
    public interface IShippingOrderDataService
    {
        OrderShipping SelectPorPedido(int localOrderId);
    }
}
