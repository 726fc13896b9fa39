using System;

namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    /// <summary>A new HISTORICOBACKUP row, copied onto the entity by name; a default DataHora takes the database time.</summary>
    public class NovoHistoricoBackupDto
    {
        public string Arquivo { get; set; }
        public string Pasta { get; set; }
        public DateTime DataHora { get; set; }
        /// <summary>A <see cref="BackupStatusOptions"/> name.</summary>
        public string Status { get; set; }
        public string Versao { get; set; }
        public string Observacao { get; set; }
    }
}
