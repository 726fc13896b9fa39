namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoOrigemModels
{
    public class PedidoOrigemModel
    {

    }
}
