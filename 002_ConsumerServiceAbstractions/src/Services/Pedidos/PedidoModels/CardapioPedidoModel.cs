/*
 * Summarises an order for a digital menu: its code, the table or tab as text, the client name and
 * a password held as text.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class CardapioPedidoModel
    {
        public int CodigoPedido { get; set; }
        public string MesaComanda { get; set; }
        public string NomeCliente { get; set; }
        public string Senha { get; set; }
    }
}
