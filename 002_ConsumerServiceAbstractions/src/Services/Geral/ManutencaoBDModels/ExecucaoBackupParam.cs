using System;

namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{
    /// <summary>The outcome of a backup run, copied by name onto the SITUACAOBACKUP row.</summary>
    public class ExecucaoBackupParam
    {
        public DateTime? UltimaTentativaEm { get; set; }
        public DateTime? UltimoSucessoEm { get; set; }
        public int? NumeroErrosPosUltimoSucesso { get; set; }
        public string ResultadoUltimaTentativa { get; set; }
        public string UltimoArquivoSucesso { get; set; }
        public string UltimaMensagemResposta { get; set; }
    }
}
