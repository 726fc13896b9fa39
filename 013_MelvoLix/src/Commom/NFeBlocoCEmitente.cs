/*
 * Plain property bag for the issuer block of an NF-e/NFC-e. Each name ends in the layout's field
 * id, and the class holds no logic.
 */
using CALVONO.Common.Fiscal;

namespace MelvoLix.Commom
{
    /// <summary>
    /// Issuer (group C). CRT_C21 picks whether the items carry CST or CSOSN.
    /// </summary>
    public class NFeBlocoCEmitente
    {
        public string CNPJ_C02 { get; set; }
        public string xNome_C03 { get; set; }
        public string xFant_C04 { get; set; }
        public string xLgr_C06 { get; set; }
        public string nro_C07 { get; set; }
        public string xCpl_C08 { get; set; }
        public string xBairro_C09 { get; set; }
        /// <summary>
        /// The municipality code is an integer, and its name travels separately in xMun_C11.
        /// </summary>
        public int cMun_C10 { get; set; }
        public string xMun_C11 { get; set; }
        public string UF_C12 { get; set; }
        /// <summary>
        /// Kept as a string, so a postal code that starts with zeros keeps them.
        /// </summary>
        public string CEP_C13 { get; set; }
        public int cPais_C14 { get; set; }
        public string xPais_C15 { get; set; }
        public string fone_C16 { get; set; }
        public string IE_C17 { get; set; }
        public RegimesTributarios CRT_C21 { get; set; }
    }
}
