namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    public class ImpressaoPedidoDto
    {

    }
}
