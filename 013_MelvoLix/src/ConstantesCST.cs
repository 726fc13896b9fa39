/*
 * Exposes fixed tax situation codes as static string properties grouped by tax. IcmsSitTrib holds
 * two-digit Cst codes and three-digit Csosn codes, while PisSitTrib and CofinsSitTrib each hold
 * only code 08 with a Description attribute. Each getter returns the same literal on every call,
 * so callers compare the codes as text.
 */
using System.ComponentModel;

namespace MelvoLix
{
    /// <summary>
    /// Constantes de Código de Situação Tributária - Tributação ICMS
    /// </summary>
    public static class IcmsSitTrib
    {
        /// <summary>
        /// Cst values are always two characters, and the leading zero is kept as text, so they
        /// match codes compared as strings rather than as numbers.
        /// </summary>
        public static string Cst00
        {
            get { return "00"; }
        }

        public static string Cst20
        {
            get { return "20"; }
        }

        public static string Cst30
        {
            get { return "30"; }
        }

        public static string Cst40
        {
            get { return "40"; }
        }

        public static string Cst41
        {
            get { return "41"; }
        }

        public static string Cst50
        {
            get { return "50"; }
        }

        public static string Cst60
        {
            get { return "60"; }
        }

        public static string Cst70
        {
            get { return "70"; }
        }

        public static string Cst90
        {
            get { return "90"; }
        }

        /// <summary>
        /// The Csosn values start here and are three characters long, separate from the
        /// two-character Cst set above.
        /// </summary>
        public static string Csosn101
        {
            get { return "101"; }
        }

        public static string Csosn102
        {
            get { return "102"; }
        }

        public static string Csosn103
        {
            get { return "103"; }
        }

        public static string Csosn300
        {
            get { return "300"; }
        }

        public static string Csosn400
        {
            get { return "400"; }
        }

        public static string Csosn500
        {
            get { return "500"; }
        }

        public static string Csosn900
        {
            get { return "900"; }
        }
    }

    /// <summary>
    /// Constantes de Código de Situação Tributária - PIS
    /// </summary>
    public static class PisSitTrib
    {
        /// <summary>
        /// The Description text can be read through reflection; the getter itself returns only the
        /// code.
        /// </summary>
        [Description("Operação sem Incidência da Contribuição")]
        public static string Cst08
        {
            get { return "08"; }
        }
    }

    /// <summary>
    /// Constantes de Código de Situação Tributária - COFINS
    /// </summary>
    public static class CofinsSitTrib
    {
        /// <summary>
        /// Same code and description as PisSitTrib.Cst08, kept in a separate class for COFINS.
        /// </summary>
        [Description("Operação sem Incidência da Contribuição")]
        public static string Cst08
        {
            get { return "08"; }
        }
    }
}
