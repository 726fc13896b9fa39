/*
 * Formats DateTimeOffset values as ISO 8601-style text ending in the offset, optionally with
 * three-digit milliseconds. The nullable overloads return null when there is no value and
 * otherwise delegate.
 */
using System;
using System.Runtime.CompilerServices;

namespace CALVONO.Common.Extensions
{
    public static class DateTimeOffSetExtensions
    {
        public static string Formatar(this DateTimeOffset valor)
        {
            // Colons here are the culture's time separator, so the output follows the current
            // culture.
            return valor.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        public static string Formatar(this DateTimeOffset? valor)
        {
            if (!valor.HasValue)
            {
                return null;
            }

            return Formatar(valor.Value);
        }

        public static string FormatarComMilisegundos(this DateTimeOffset valor)
        {
            return valor.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        public static string FormatarComMilisegundos(this DateTimeOffset? valor)
        {
            if (!valor.HasValue)
            {
                return null;
            }

            return FormatarComMilisegundos(valor.Value);
        }
    }
}
