using System;
using CALVONO.Common.Fiscal;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Fiscal document settings.
    /// </summary>
    public class FiscalConfig
    {
        public bool NFCeAtivo { get; set; }

        public bool NFeAtivo { get; set; }

        /// <summary>
        /// consumer - MODELO_DOC_FISCAL, MODELO
        /// </summary>
        public ModelosDocumentoFiscal ModeloDocumentoFiscal { get; set; }

        /// <summary>
        /// Regime de Tributação na Nota Fiscal.
        /// consumer - Regime_Tributario
        /// </summary>
        public RegimesTributarios Regime { get; set; }

        /// <summary>
        /// UF - NOTA_FISCAL, ESTADO
        /// </summary>
        public string UF { get; set; }

        /// <summary>
        /// NOTA_FISCAL, GRAVAR_DOC
        /// </summary>
        public bool GravarDocumento { get; set; }

        /// <summary>
        /// consumer - FC_ICMS_DESONERADO_SIMP
        /// </summary>
        public string FormaCalcIcmsDeson { get; set; }

        /// <summary>
        /// consumer/DT_INI_USU
        /// </summary>
        public DateTime? DataInicialUso { get; set; }

        public TiposAmbiente Ambiente { get; set; }

        public bool EmiteNFViaComponente { get; set; }

        /// <summary>
        /// consumer/EMITIR_NF_AUTO
        /// </summary>
        public bool EmiteNFAutomatico { get; set; }

        /// <summary>
        /// True when either NFC-e or NF-e is enabled.
        /// </summary>
        public bool Ativo => NFCeAtivo || NFeAtivo;
    }
}
