namespace Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels
{
    /// <summary>
    /// Change carried by a synchronization queue message, as stored in FILASINCRONIZACAO.OPERACAO.
    /// </summary>
    public static class OperacoesSincronizacao
    {
        public const string Insert = "INSERT";
        public const string Update = "UPDATE";
        public const string Delete = "DELETE";
    }
}
