using System;

namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    /// <summary>The SITUACAOBACKUP row: the last runs' outcome and the last warning e-mail.</summary>
    public class InfoExecucaoDto : ExecucaoBackupParam
    {
        public DateTime? UltimoEmailEnviadoEm { get; set; }
    }
}
