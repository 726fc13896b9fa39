/*
 * An empty parameter type for finalising an order; it carries no values.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class FinalizacaoPedidoParam
    {

    }
}
