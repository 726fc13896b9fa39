/*
 * Holds a nullable client code plus a flag asking to clear the delivery fee.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class AtualizacaoClienteParam
    {
        public int? CodigoCliente { get; set; }
        public bool LimparTaxaEntrega { get; set; }
    }
}
