/*
 * Static suffix strings, one per note state, each labelled with a Description attribute; cancelled
 * and voided notes share one suffix for both note types.
 */
using System.ComponentModel;

namespace CYSAREX.Componente.Fiscal
{
    public static class TiposExtensaoXmlNF
    {
        [Description("NFCe autorizada")]
        public static string AutorizadaNFCe => "-nfce";

        [Description("NFe autorizada")]
        public static string AutorizadaNFe => "-nfe";

        /// <summary>
        /// The contingency suffixes start with the authorised ones, so any name ending in
        /// "-nfce-contingencia" also contains "-nfce"; when matching, test the longer suffix first.
        /// </summary>
        [Description("NFCe contingência")]
        public static string ContigenciaNFCe => "-nfce-contingencia";

        [Description("NFe autorizada")]
        public static string ContigenciaNFe => "-nfe-contingencia";

        [Description("NF cancelada")]
        public static string CanceladaNF => "-caneve";

        [Description("NF inutilizada")]
        public static string InutilizadaNF => "-inut";
    }
}
