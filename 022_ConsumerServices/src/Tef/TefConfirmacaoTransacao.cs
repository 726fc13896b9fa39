namespace Consumer.Services.Tef
{
    /// <summary>
    /// Opções de confirmação de transações TEF
    /// </summary>
    public enum TefConfirmacaoTransacao
    {
        /// <summary>
        /// Implicit values 0 to 2 in this order.
        /// </summary>
        Todos, Confirmados, Pendentes
    }
}
