/*
 * Bundles an order's summary, values and view into one object; each part is null unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoVisaoResumoModel
    {
        public PedidoResumoModel Resumo { get; set; }
        public ValolesVendaModel Valores { get; set; }
        public PedidoVisaoModel Visao { get; set; }
    }
}
