using System;
using System.Linq;

namespace MelvoLix.Commom.NFeNFCe
{
    /// <summary>
    /// Rules that depend on the issuer's state (UF). cst is the item's CST, or its CSOSN under the
    /// Simples Nacional, which none of the CST lists below holds.
    /// </summary>
    public static class ValoresEstaduais
    {
        /// <summary>States whose tax benefit table (cBenef) the NF-e/NFC-e must quote.</summary>
        private static readonly string[] UFsCodigoBeneficioFiscal = { "DF", "GO", "PR", "RJ", "RS" };

        /// <summary>CSTs with a reduced base, exemption, non-incidence, suspension or deferral.</summary>
        private static readonly string[] CstsComBeneficio = { "20", "30", "40", "41", "50", "51", "53", "70", "90" };

        /// <summary>CSTs of taxed operations, on which a presumed credit may be granted.</summary>
        private static readonly string[] CstsCreditoPresumido = { "00", "10", "20", "51", "70", "90" };

        /// <summary>
        /// True when the state keeps a benefit table and the CST is one of a benefit.
        /// </summary>
        public static bool InformarCodigoBeneficioFiscal(string uf, string cst)
        {
            return UsaTabelaBeneficio(uf) && CstsComBeneficio.Contains(cst);
        }

        /// <summary>
        /// The presumed credit group (cCredPresumido, pCredPresumido, vCredPresumido) follows the
        /// state's benefit table too, on taxed CSTs.
        /// </summary>
        public static bool PermiteInformarBeneFisCreditoPresumido(string uf, string cst)
        {
            return UsaTabelaBeneficio(uf) && CstsCreditoPresumido.Contains(cst);
        }

        private static bool UsaTabelaBeneficio(string uf)
        {
            return uf != null && UFsCodigoBeneficioFiscal.Contains(uf.Trim(), StringComparer.OrdinalIgnoreCase);
        }
    }
}
