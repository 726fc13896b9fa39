namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Resultado de uma confirmação ou estorno: the transaction just made and, when it settles
    /// another one, that original transaction.
    /// </summary>
    public class TefAtualizacaoTransacao
    {
        public TefSituacaoTransacao TranAtual { get; set; }

        /// <summary>Null when no earlier transaction is affected.</summary>
        public TefSituacaoTransacao TranOriginal { get; set; }
    }

    /// <summary>
    /// A transaction, found by its local reference, and the status it takes.
    /// </summary>
    public class TefSituacaoTransacao
    {
        public string ReferenciaTransacaoLocal { get; set; }
        public StatusTransacao Status { get; set; }
        public string TipoConfirmacao { get; set; }
    }
}
