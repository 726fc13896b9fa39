/*
 * Order contract expressed in Consumer response types: events arrive as a ListResponse of
 * EventoModel, status changes key on an integer order integration ID, and the cancellation types
 * are returned synchronously.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IKeetaOrdersService
    {
        Task<ListResponse<EventoModel>> ReceberEventosAsync();

        Task<IExecutionResponse> AlterarStatusPedidoAsync(int orderIntegrationID, OrderStatusChangeParam param);

        List<CancellationType> ListaCodigosCancelamentos();

        Task<IExecutionResponse> DecriptografarAsync(PedidoModel pedidoConsumer);
    }
}
