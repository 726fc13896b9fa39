/*
 * Extension methods that turn Unix timestamps into DateTime: the UTC form reads milliseconds,
 * while the local form reads seconds and converts to local time.
 */
using System;

namespace DeliveryIntegration.Service.Keeta.Services;

public static class DateTimeUtils
{
    public static DateTime TimeStampToUtcDateTime(this long ts)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(ts).UtcDateTime;
    }
    public static DateTime TimeStampToLocalDateTime(this long ts)
    {
        return DateTimeOffset.FromUnixTimeSeconds(ts).LocalDateTime;
    }
}
