namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{
    /// <summary>
    /// Reasons for queueing a message to the courier app when a delivery changes status.
    /// </summary>
    public static class OpcoesFilaEntregador
    {
        public const string PedidoEnvio = "PedidoEnvio";
        public const string PedidoFinalizacao = "PedidoFinalizacao";
    }
}
