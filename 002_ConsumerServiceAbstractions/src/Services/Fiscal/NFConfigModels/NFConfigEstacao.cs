/*
 * Per-station fiscal settings: every property is a string carrying a Description label, so values
 * such as margins, copy counts, timeouts and dates arrive as raw text that callers must parse and
 * check themselves.
 */
using System.ComponentModel;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels
{
    public class NFConfigEstacao
    {
        [Description("Impressora do cupom fiscal")]
        public string ImpressoraCupom { get; set; }

        [Description("Certificado para emissão fiscal")]
        public string Certificado { get; set; }

        [Description("Impressora nfe")]
        public string ImpressoraNFe { get; set; }

        [Description("Diretório XML Destinatário NFCe")]
        public string DiretorioXmlDestinatarioNFCe { get; set; }

        [Description("Diretório XML Destinatário NFe")]
        public string DiretorioXmlDestinatarioNFe { get; set; }

        /// <summary>
        /// A flag kept as text, not bool; its accepted values are not constrained here.
        /// </summary>
        [Description("Impressão automática NFCe")]
        public string ImpressaoAutomaticaNFCe { get; set; }

        [Description("Exibir Detalhes/Itens NFCe")]
        public string ExibirDetalhesNFCe { get; set; }

        [Description("Modelo de Impressão NFCe")]
        public string ModeloImpressaoNFCe { get; set; }

        /// <summary>
        /// Numeric margin stored as a string; an empty or malformed value is not rejected by this
        /// class.
        /// </summary>
        [Description("Margem Topo NFCe")]
        public string MargemTopoNFCe { get; set; }

        [Description("Margem Esquerda NFCe")]
        public string MargemEsquerdaNFCe { get; set; }

        [Description("Exibir Desconto e Acréscimo do item NFCe")]
        public string ExibirDescAcresItemNFCe { get; set; }
        
        [Description("Exibir QrCode na Lateral NFCe")]
        public string ExibirQrCodeLateralNFCe { get; set; }
        
        [Description("Diretório Logo NFCe")]
        public string DiretorioLogoNFCe { get; set; }

        [Description("Diretório Logo NFe")]
        public string DiretorioLogoNFe { get; set; }

        /// <summary>
        /// Copy count as text, so zero, negative or non-numeric values pass through unchecked.
        /// </summary>
        [Description("Quantidade de cópias NFCe")]
        public string QtdeCopiasNFCe { get; set; }

        /// <summary>
        /// A date held as a string with no enforced format.
        /// </summary>
        [Description("Data vencimento certificado para emissão fiscal")]
        public string DataVencimentoCertificado { get; set; }

        [Description("Recursos HTTP Libs")]
        public string RecursosHttpLibs { get; set; }

        /// <summary>
        /// Timeout as text with no unit or range enforced.
        /// </summary>
        [Description("TimeOut Config Ini")]
        public string TimeOut { get; set; }
        
        [Description("Emitir NFCe em Contingência")]
        public string EmitirNFCeEmContingencia { get; set; }
    }
}
