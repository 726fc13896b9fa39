namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    /// <summary>
    /// Moves a payment from an order item to the item that replaces it.
    /// </summary>
    public class TransferenciaPagamentoParam
    {
        public TransferenciaPagamentoParam(int codigoPedidoItem, int codigoNovoItem, int codigoPagamento)
        {
            CodigoPedidoItem = codigoPedidoItem;
            CodigoNovoItem = codigoNovoItem;
            CodigoPagamento = codigoPagamento;
        }

        public int CodigoPedidoItem { get; }
        public int CodigoNovoItem { get; }
        public int CodigoPagamento { get; }
    }
}
