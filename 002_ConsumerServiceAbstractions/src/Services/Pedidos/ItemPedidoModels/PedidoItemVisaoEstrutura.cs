namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class PedidoItemVisaoEstrutura
    {

    }
}
