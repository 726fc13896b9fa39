using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    /// <summary>
    /// Health of the backups: the two warning flags and the lines that explain them (empty when
    /// all is well).
    /// </summary>
    public class SucessoBackupViewModel
    {
        public bool ErroExecucao { get; set; }
        public bool DiasSemExecucao { get; set; }
        public List<string> Mensagens { get; set; } = new List<string>();
    }
}
