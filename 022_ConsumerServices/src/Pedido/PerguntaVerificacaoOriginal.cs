namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Result of checking whether another process changed a value the caller read: when it did,
    /// ExibirPergunta is set, MensagemPergunta asks the user and ValorArmazenado holds the stored value.
    /// </summary>
    public class PerguntaVerificacaoOriginal<T>
    {
        public bool ExibirPergunta { get; set; }
        public string MensagemPergunta { get; set; }
        public T ValorArmazenado { get; set; }
    }
}
