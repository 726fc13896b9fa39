/*
 * Summarises an order: the PedidoBase fields plus calculated and editable flags, a tag and a
 * nullable total.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoResumoModel : PedidoBase
    {
        public bool Calculado { get; set; }
        public bool Editavel { get; set; }
        public string Tag { get; set; }
        public decimal? ValorTotal { get; set; }
    }
}
