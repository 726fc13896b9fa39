using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALVONO.Common
{
    /// <summary>
    /// Resolves the Brazilian UTC offset of a place from its UF (and city, where a state spans two
    /// zones). Brazil keeps no daylight saving time since 2019, so the offset of a place is fixed.
    /// </summary>
    public class FusoHorarioHelper
    {
        private static readonly Dictionary<string, int> FusoPorUf = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "AC", -5 },
            { "AM", -4 },
            { "MT", -4 },
            { "MS", -4 },
            { "RO", -4 },
            { "RR", -4 },
        };

        /// <summary>Western cities of Amazonas that follow Acre's time (UTC-5).</summary>
        private static readonly HashSet<string> CidadesAmOeste = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ATALAIA DO NORTE", "BENJAMIN CONSTANT", "BOCA DO ACRE", "EIRUNEPE", "ENVIRA", "GUAJARA",
            "IPIXUNA", "ITAMARATI", "JUTAI", "LABREA", "PAUINI", "SAO PAULO DE OLIVENCA", "TABATINGA",
        };

        /// <summary>
        /// Offset in whole hours from UTC for the given place; -3 (Brasília) when the UF is unknown.
        /// </summary>
        public int ObterFusoEmHoras(DateTime dataHora, string uf, string cidade = null)
        {
            uf = uf?.Trim();
            var nomeCidade = SemAcentos(cidade);

            if (string.Equals(uf, "PE", StringComparison.OrdinalIgnoreCase) && nomeCidade == "FERNANDO DE NORONHA")
                return -2;

            if (string.Equals(uf, "AM", StringComparison.OrdinalIgnoreCase) && nomeCidade != null && CidadesAmOeste.Contains(nomeCidade))
                return -5;

            if (uf != null && FusoPorUf.TryGetValue(uf, out var fuso))
                return fuso;

            return -3;
        }

        /// <summary>Offset of the UF formatted as ±hh:mm (e.g. "-03:00").</summary>
        public string ObterFuso(DateTime dataHora, string uf)
        {
            return Formatar(TimeSpan.FromHours(ObterFusoEmHoras(dataHora, uf)));
        }

        /// <summary>Offset of the operating system's time zone at the given moment, as ±hh:mm.</summary>
        public string ObterFusoSistemaOperacional(DateTime dataHora)
        {
            return Formatar(TimeZoneInfo.Local.GetUtcOffset(dataHora));
        }

        private static string Formatar(TimeSpan offset)
        {
            var sinal = offset < TimeSpan.Zero ? "-" : "+";
            return sinal + offset.Duration().ToString(@"hh\:mm", CultureInfo.InvariantCulture);
        }

        private static string SemAcentos(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;

            var decomposto = texto.Trim().ToUpperInvariant().Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        }
    }
}
