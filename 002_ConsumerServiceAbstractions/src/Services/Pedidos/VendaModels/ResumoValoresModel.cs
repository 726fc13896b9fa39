/*
 * Value summary of a sale: a ValolesVendaModel of totals, plus the decimal total already paid and
 * the amount left to pay.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoValoresModel
    {
        public ValolesVendaModel Totais { get; set; }
        public decimal ValorRestantePagar { get; set; }
        public decimal ValorTotalPago { get; set; }
    }
}
