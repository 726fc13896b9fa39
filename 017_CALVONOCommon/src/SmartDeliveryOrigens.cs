using System;
using System.Linq;

namespace CALVONO.Common
{
    /// <summary>
    /// Origens de acesso ao Smart Delivery registradas na telemetria.
    /// </summary>
    public static class SmartDeliveryOrigens
    {
        /// <summary>
        /// Aberto embutido no PDV.
        /// </summary>
        public const string PdvEmbutido = "PdvEmbutido";

        /// <summary>
        /// Aberto direto pelo navegador.
        /// </summary>
        public const string MobileWeb = "MobileWeb";

        private static readonly string[] Todas = { PdvEmbutido, MobileWeb };

        /// <summary>
        /// True when the text is one of the known origins (exact match).
        /// </summary>
        public static bool Valida(string origem)
        {
            return Todas.Contains(origem, StringComparer.Ordinal);
        }
    }
}
