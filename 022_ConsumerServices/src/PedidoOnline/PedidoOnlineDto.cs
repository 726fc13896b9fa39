namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Pedido online da fila levado ao fluxo completo de atendimento (AtenderPedido do
    /// PedidoOnlineService.Atendimento): os mesmos dados do PedidoOnlineViewModel, que o retorno guarda.
    /// </summary>
    public class PedidoOnlineDto : PedidoOnlineViewModel
    {
    }
}
