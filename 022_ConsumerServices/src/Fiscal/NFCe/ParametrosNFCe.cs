/*
 * Holds the parameter objects passed to NFC-e and SAT operations: emission and resend, query
 * filters and fields, update, import by series and number or from XML content, and provider
 * configuration commands. The list properties start as empty lists, so callers can add to them
 * without creating them first.
 */
using System.Collections.Generic;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>Parameters of an NFC-e/SAT emission.</summary>
    public class EnvioParametroNFCe : IEnvioParam
    {
        public bool Reenvio { get; set; }
        /// <summary>
        /// No default here, so it starts at the enum's zero value unless set.
        /// </summary>
        public ModelosDocumentoFiscal ModeloFiscal { get; set; }
        public TiposEmissaoNF TipoEmissao { get; set; }
        public InfoReenvioNF InfoReenvio { get; set; }
        public short CodigoEstacao { get; set; }
        public bool EmissaoEmLote { get; set; }
        public bool SituacaoConfirmada { get; set; }
        /// <summary>
        /// Null unless an online-provider environment is chosen.
        /// </summary>
        public TiposAmbienteGalroNix? AmbienteGalroNix { get; set; }
    }

    /// <summary>Parameters of an NFC-e/SAT resend.</summary>
    public class ReenvioParametroNFCe : EnvioParametroNFCe
    {
        /// <summary>
        /// Extends the emission parameters with the user, so a resend can go wherever
        /// EnvioParametroNFCe is expected.
        /// </summary>
        public int? CodigoUsuario { get; set; }
    }

    public class ConsultaParametroNFCe
    {
        public List<KeyValuePair<string, string>> Filtros { get; set; } = new List<KeyValuePair<string, string>>();
        public List<string> Campos { get; set; } = new List<string>();
    }

    public class AtualizacaoParametroNFCe
    {
        public long CodigoNFCe { get; set; }
    }

    public class ImportacaoParametroNFCe
    {
        public int? CodigoPedido { get; set; }
        public int Serie { get; set; }
        public int Numero { get; set; }
    }

    public class ImportacaoXmlParametroNFCe
    {
        public int? CodigoUsuario { get; set; }
        public string ConteudoArquivo { get; set; }
    }

    /// <summary>Configuration commands (name, value) sent to the online provider.</summary>
    public class ModoParametroNFCe
    {
        public List<KeyValuePair<string, string>> Parametros { get; set; } = new List<KeyValuePair<string, string>>();
    }
}
