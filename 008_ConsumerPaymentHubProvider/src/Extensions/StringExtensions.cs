/*
 * Base64-encodes the UTF-8 bytes of a string; for example "ab" encodes as "YWI=".
 */
using System;
using System.Text;

namespace Consumer.PaymentHub.Provider.Extensions
{
    public static class StringExtensions
    {
        public static string ToBase64(this string value)
        {
            var valueBytes = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(valueBytes);
        }
    }
}
