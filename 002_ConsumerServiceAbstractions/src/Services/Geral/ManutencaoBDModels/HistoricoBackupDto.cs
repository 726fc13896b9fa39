/*
 * Adds the stored row key Codigo to the inherited new-row fields.
 */
namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    /// <summary>A stored HISTORICOBACKUP row.</summary>
    public class HistoricoBackupDto : NovoHistoricoBackupDto
    {
        public int Codigo { get; set; }
    }
}
