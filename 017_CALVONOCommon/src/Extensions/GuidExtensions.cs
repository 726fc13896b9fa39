/*
 * Parses a GUID string, throwing ArgumentException with the offending text instead of returning a
 * failure flag, so null and malformed input both throw.
 */
using System;

namespace CALVONO.Common.Extensions
{
    public static class GuidExtensions
    {
        public static Guid GetGuid(string guidString)
        {
            if (!Guid.TryParse(guidString, out Guid guid))
            {
                throw new ArgumentException($"O valor '{guidString}' não é um GUID válido.");
            }

            return guid;
        }
    }
}
