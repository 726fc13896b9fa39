namespace Consumer.Services.FilaMensagem
{
    /// <summary>
    /// A change of an order to be reported to the courier app through the message queue.
    /// </summary>
    public class PedidoMudanca
    {
        public PedidoMudanca() { }

        public PedidoMudanca(int codigoPedido)
        {
            CodigoPedido = codigoPedido;
        }

        public int CodigoPedido { get; set; }
    }
}
