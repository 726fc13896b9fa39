/*
 * Small string helpers: Base64 of the UTF-8 bytes, so "ab" gives "YWI=", and joining a sequence
 * with a separator.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Providers.Application.Extensions
{
    public static class StringExtensions
    {
        public static string ToBase64(this string value)
        {
            var valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(valueBytes);
        }

        public static string JoinToString(this IEnumerable<string> values, string separator)
            => string.Join(separator, values);
    }
}
