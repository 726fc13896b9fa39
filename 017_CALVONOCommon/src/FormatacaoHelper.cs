using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALVONO.Common
{
    /// <summary>
    /// Formatting of values for documents and requests: decimal truncation (fiscal values are cut,
    /// not rounded), joined texts and accent-free text.
    /// </summary>
    public static class FormatacaoHelper
    {
        /// <summary>Cuts <paramref name="valor"/> to <paramref name="casas"/> decimal places, towards zero.</summary>
        public static decimal Truncar(decimal valor, int casas)
        {
            var fator = 1m;
            for (int i = 0; i < casas; i++)
                fator *= 10m;
            return Math.Truncate(valor * fator) / fator;
        }

        /// <summary>Joins the items with the separator; null items are skipped, a null list gives "".</summary>
        public static string Concatenar<T>(IEnumerable<T> itens, string separador)
        {
            return itens == null ? string.Empty : string.Join(separador, itens.Where(i => i != null));
        }

        /// <summary>Joins "key=value" pairs into a query string ("?a=1&amp;b=2"); no pairs give "".</summary>
        public static string FormatarQueryString(params string[] pares)
        {
            var validos = (pares ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return validos.Length == 0 ? string.Empty : "?" + string.Join("&", validos);
        }

        public static string RemoverAcentos(string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;
            var decomposto = texto.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(decomposto.Length);
            foreach (var c in decomposto)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
