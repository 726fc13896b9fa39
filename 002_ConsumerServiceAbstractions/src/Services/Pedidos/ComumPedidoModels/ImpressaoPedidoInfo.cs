/*
 * Declares no members, so it holds no print data.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels
{
    public class ImpressaoPedidoInfo
    {

    }
}
