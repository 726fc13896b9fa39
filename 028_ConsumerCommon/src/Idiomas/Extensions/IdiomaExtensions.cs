using System;
using System.Collections.Generic;
using System.Globalization;

namespace Consumer.Common.Idiomas.Extensions
{
    /// <summary>
    /// Text in the language and number format of the running culture, as receipts and messages show it.
    /// </summary>
    public static class IdiomaExtensions
    {
        /// <summary>
        /// Amount with two decimals in the current culture, without the currency symbol: 1234.5 gives
        /// "1.234,50" under pt-BR.
        /// </summary>
        public static string ToStringLocal(this decimal self)
        {
            return self.ToString("N2", CultureInfo.CurrentCulture);
        }

        /// <summary>Same as the non-null form; null gives an empty text.</summary>
        public static string ToStringLocal(this decimal? self)
        {
            return self.HasValue ? self.Value.ToStringLocal() : string.Empty;
        }

        /// <summary>
        /// Splits a configured text into its lines (CR LF, LF or CR); blank lines are kept, a null or
        /// empty text gives no line.
        /// </summary>
        public static IEnumerable<string> QuebrarLinhas(this string self)
        {
            if (string.IsNullOrEmpty(self))
                return new string[0];

            return self.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }
    }
}
