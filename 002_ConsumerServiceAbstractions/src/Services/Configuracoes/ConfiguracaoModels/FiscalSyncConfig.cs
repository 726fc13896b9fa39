using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Fiscal XML sync settings. NFC-e and NF-e keep separate consolidation markers.
    /// </summary>
    public class FiscalSyncConfig
    {
        /// <summary>
        /// CONSUMER/ULT_ESTACAO
        /// </summary>
        public short UltimaEstacao { get; set; }

        /// <summary>
        /// CONSUMER/DIR_XML
        /// </summary>
        public string DiretorioXml { get; set; }

        /// <summary>
        /// CONSUMER/ULT_CONSOLIDA_NFCe
        /// </summary>
        public long UltimaNFCeConsolidada { get; set; }

        /// <summary>
        /// CONSUMER/ULT_CONSOLIDA_NFe
        /// </summary>
        public long UltimaNFeConsolidada { get; set; }

        /// <summary>
        /// CONSUMER/INI_SINCRONIZACAO
        /// </summary>
        public DateTime InicioGravacaoArquivoEm { get; set; }

        /// <summary>
        /// CONSUMER/DIR_XML_COMPARTILHA
        /// </summary>
        public string DiretorioXmlCompartilhado { get; set; }

        /// <summary>
        /// Quantidade de dias de retenção dos XML de NFC-e/NF-e em disco.
        /// CONSUMER/DIAS_RETENCAO_XML
        /// </summary>
        public int DiasRetencaoXml { get; set; }
    }
}
