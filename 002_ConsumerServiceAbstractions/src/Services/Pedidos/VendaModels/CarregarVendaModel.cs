/*
 * Pairs a sale summary with an order view for loading a sale.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class CarregarVendaModel
    {
        public ResumoVendaModel Resumo { get; set; }
        public PedidoVisaoModel Visao { get; set; }
    }
}
