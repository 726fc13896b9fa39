/*
 * Holds the cancellation type and free-text reason for cancelling an online order. It can be built
 * empty or with both values at once.
 */
using DeliveryIntegration.Domain.Models;

namespace Consumer.Services.PedidoOnline.Modelos
{
    public class CancelamentoPedidoParam
    {
        public CancellationType TipoCancelamento { get; set; }
        public string Motivo { get; set; }

        public CancelamentoPedidoParam()
        { }

        public CancelamentoPedidoParam(CancellationType tipo, string motivo)
        {
            TipoCancelamento = tipo;
            Motivo = motivo;
        }
    }
}
