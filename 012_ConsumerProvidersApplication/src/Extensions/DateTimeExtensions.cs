/*
 * Converts between DateTime and Unix seconds: ToUnixEpochDate rounds to the nearest second, and
 * FromUnixEpochDate yields the UTC clock time with Kind Unspecified.
 */
using System;

namespace Consumer.Providers.Application.Extensions
{
    public static class DateTimeExtensions
    {
        public static long ToUnixEpochDate(this DateTime date)
        => (long)Math.Round((date.ToUniversalTime() - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds);

        public static DateTime FromUnixEpochDate(this long seconds)
        => DateTimeOffset.FromUnixTimeSeconds(seconds).DateTime;
    }
}
