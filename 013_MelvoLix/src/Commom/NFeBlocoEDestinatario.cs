/*
 * Property bags for the recipient block and its address, named after the layout field ids. They
 * hold data only and apply no rule.
 */
using CALVONO.Common.Fiscal;

namespace MelvoLix.Commom
{
    /// <summary>
    /// Recipient (group E). TipoDocumentoDestinatario tells which of the document fields is written.
    /// </summary>
    public class NFeBlocoEDestinatario
    {
        public TiposDocumentoDestinatario TipoDocumentoDestinatario { get; set; }
        /// <summary>
        /// Nullable system reference with no layout id in its name, unlike the fields around it.
        /// </summary>
        public int? CodigoContato { get; set; }
        public string CNPJ_E02 { get; set; }
        public string CPF_E03 { get; set; }
        public string idEstrangeiro_E03a { get; set; }
        public string xNome_E04 { get; set; }
        /// <summary>
        /// Holds the layout code of the recipient's ICMS taxpayer indicator as a plain short, not
        /// as an enum.
        /// </summary>
        public short indIEDest_E16a { get; set; }
        public string IE_E17 { get; set; }
        public string IM_E18a { get; set; }
        public string email_E19 { get; set; }
        /// <summary>
        /// Not created by default, so it stays null until assigned.
        /// </summary>
        public NFeBlocoEEnderDest EnderecoDestinatario { get; set; }
    }

    /// <summary>
    /// Recipient address (enderDest, E05).
    /// </summary>
    public class NFeBlocoEEnderDest
    {
        public string xLgr_E06 { get; set; }
        public string nro_E07 { get; set; }
        public string xCpl_E08 { get; set; }
        public string xBairro_E09 { get; set; }
        /// <summary>
        /// Nullable here, while the issuer's cMun_C10 is a plain int, so a recipient address can go
        /// without a municipality code.
        /// </summary>
        public int? cMun_E10 { get; set; }
        public string xMun_E11 { get; set; }
        public string UF_E12 { get; set; }
        public string CEP_E13 { get; set; }
        public int cPais_E14 { get; set; }
        public string xPais_E15 { get; set; }
        public string fone_E16 { get; set; }
    }
}
