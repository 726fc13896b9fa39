namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    /// <summary>
    /// A change of an online order to be reported through the message queue.
    /// </summary>
    public class FilaPedidoOnlineMudanca
    {
        public FilaPedidoOnlineMudanca() { }

        public FilaPedidoOnlineMudanca(int codigoPedido, TiposMudancaPedidoFila tipoMudanca)
        {
            CodigoPedido = codigoPedido;
            TipoMudanca = tipoMudanca;
        }

        public int CodigoPedido { get; set; }
        public TiposMudancaPedidoFila TipoMudanca { get; set; }
        /// <summary>Reason sent to the platform when the change is a cancellation.</summary>
        public string Motivo { get; set; }
    }
}
