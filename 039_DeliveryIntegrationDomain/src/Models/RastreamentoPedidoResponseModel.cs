namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class RastreamentoPedidoResponseModel
    {

    }
}
