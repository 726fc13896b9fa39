/*
 * Holds client-link options: a nullable client code and a flag to include delivery.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class VincularClienteParam
    {
        public int? CodigoCliente { get; set; }
        public bool IncluirDelivery { get; set; }
    }
}
