/*
 * Pairs a table name with its count of pending items.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd
{
    public class PendenciaSincronizacaoInfo
    {
        public int QuantidadePendente { get; set; }
        public string Tabela { get; set; }
    }
}
