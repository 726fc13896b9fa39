/*
 * Describes an order origin as a code and a description.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoOrigemModels
{
    public class PedidoOrigemModel
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
