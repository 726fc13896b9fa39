using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class ConcatenacaoExtensions
    {
        /// <summary>
        /// Joins the texts with the separator; null texts are skipped, and with
        /// <paramref name="ignorarVazios"/> blank ones too. A null list gives "".
        /// </summary>
        public static string Concatenar(this IEnumerable<string> itens, string separador, bool ignorarVazios = false)
        {
            if (itens == null)
                return string.Empty;

            return string.Join(separador, itens.Where(i => i != null && (!ignorarVazios || !string.IsNullOrWhiteSpace(i))));
        }

        /// <summary>
        /// Joins the text that <paramref name="seletor"/> gives for each item, as above.
        /// </summary>
        public static string Concatenar<T>(this IEnumerable<T> itens, Func<T, string> seletor, string separador, bool ignorarVazios = false)
        {
            return itens?.Select(seletor).Concatenar(separador, ignorarVazios) ?? string.Empty;
        }
    }
}
