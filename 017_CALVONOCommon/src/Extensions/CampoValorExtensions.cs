using System;
using System.Globalization;

namespace CALVONO.Common.Extensions
{
    /// <summary>
    /// "campo=valor" lines of the fiscal text layouts (TX2): numbers with a dot and a fixed number
    /// of decimals, dates as yyyy-MM-dd[THH:mm:ss[zzz]].
    /// </summary>
    public static class CampoValorExtensions
    {
        private static readonly CultureInfo Invariante = CultureInfo.InvariantCulture;

        public static string Concatenar(this string campo, string valor) => campo + "=" + valor;

        public static string Concatenar(this string campo, DateTime valor, bool apenasData)
            => campo + "=" + valor.ToString(apenasData ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss", Invariante);

        /// <summary>With the UTC offset, e.g. 2024-05-10T14:30:00-03:00.</summary>
        public static string Concatenar(this string campo, DateTimeOffset valor)
            => campo + "=" + valor.ToString("yyyy-MM-ddTHH:mm:sszzz", Invariante);

        public static string Concatenar(this string campo, int valor) => campo + "=" + valor.ToString(Invariante);

        /// <summary>Left-padded with zeros to tamanho digits: 1 with 2 gives 01.</summary>
        public static string Concatenar(this string campo, int valor, int tamanho) => campo + "=" + valor.ToString("D" + tamanho, Invariante);

        public static string Concatenar(this string campo, long valor) => campo + "=" + valor.ToString(Invariante);

        public static string Concatenar(this string campo, decimal valor) => campo + "=" + valor.ToString(Invariante);

        /// <summary>Rounded to casasDecimais: 10 with 2 gives 10.00.</summary>
        public static string Concatenar(this string campo, decimal valor, byte casasDecimais)
            => campo + "=" + valor.ToString("F" + casasDecimais, Invariante);
    }
}
