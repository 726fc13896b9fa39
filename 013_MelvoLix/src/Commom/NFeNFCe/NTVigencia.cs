using System;

namespace MelvoLix.Commom.NFeNFCe
{
    /// <summary>
    /// Dates from which a technical note's rules are in force.
    /// </summary>
    public static class NTVigencia
    {
        /// <summary>NT 2020.006 (intermediary indicator) in production: 05/04/2021.</summary>
        public static readonly DateTimeOffset Inicio_2020_006_Prod = new DateTimeOffset(2021, 4, 5, 0, 0, 0, TimeSpan.FromHours(-3));
    }
}
