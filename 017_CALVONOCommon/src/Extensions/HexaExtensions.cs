/*
 * Converts integers to and from hexadecimal text, accepting an optional 0x prefix and h suffix
 * when parsing.
 */
using System;

namespace CALVONO.Common.Extensions
{
    public static class HexaExtensions
    {
        public static string ToHex(this Int32 value)
        {
            // Negative values print as two's complement, e.g. -1 gives "0xFFFFFFFF".
            return $"0x{value:X}";
        }

        public static Int32 FromHex(this string value)
        {
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(2);
            }

            if (value.EndsWith("h", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(0, value.Length - 1);
            }

            // Up to eight hex digits parse, with the top bit giving negatives: "FFFFFFFF" gives
            // -1.
            return Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
        }
    }
}
