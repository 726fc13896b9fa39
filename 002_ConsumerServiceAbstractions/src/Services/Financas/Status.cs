namespace Consumer.ServiceAbstractions.Services.Financas
{
    /// <summary>
    /// Status of a payable entry (HistoricoContaFornecedorItem.Status); 0 is an open entry, neither
    /// paid nor overdue.
    /// </summary>
    public static class Status
    {
        public const int Quitada = 1;
        public const int Vencida = 2;
    }
}
