/*
 * Formats a TimeSpan as hh:mm:ss; days are dropped, so 26 hours prints "02:00:00".
 */
using System;

namespace CALVONO.Common.Extensions
{
    public static class TimeSpanExtensions
    {
        public static string ToStringHMS(this TimeSpan self)
        {
            return self.ToString(@"hh\:mm\:ss");
        }
    }
}
