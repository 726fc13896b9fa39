namespace ComandaApp.Domain.Enums
{
    /// Status da conta e do pedido.
    public enum ClosingStatus
    {
        /// Conta solicitada.
        RequestedClosing = 0,

        /// Conta finalizada.
        OrderFinalized = 1,

        /// Conta excluída.
        OrderDeleted = 2,

        /// Conta em aberta.
        None = 3
    }
}
