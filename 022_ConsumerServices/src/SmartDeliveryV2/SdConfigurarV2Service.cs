using System.Threading.Tasks;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services.SmartDelivery;
using Consumer.Services.SmartDeliveryV2.Models;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.SmartDeliveryV2
{
    /// <summary>
    /// Settings of the Smart Delivery panel V2: the same settings as the first panel
    /// (SdConfigurarService), plus the order detail the V2 screens open, read through
    /// SmartDeliveryV2Service on the same context.
    /// </summary>
    public class SdConfigurarV2Service : SdConfigurarService
    {
        public SdConfigurarV2Service(ILogger logger, ConsumerContext context) : base(logger, context) { }

        public Task<SingleResponse<SdOrderDetailResponse>> ObterPedidoDetalhe(int codigoPedido)
            => new SmartDeliveryV2Service(Logger, Db).ObterPedidoDetalhe(codigoPedido);

        public Task<ListResponse<SdOrderDetailItemResponse>> ObterPedidoDetalheItens(int codigoPedido)
            => new SmartDeliveryV2Service(Logger, Db).ObterPedidoDetalheItens(codigoPedido);
    }
}
