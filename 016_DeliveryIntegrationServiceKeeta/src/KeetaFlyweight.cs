/*
 * Process-wide static slot for online settings that API calls check and sign with.
 */
using DeliveryIntegration.Service.Keeta.Utils;

namespace DeliveryIntegration.Service.Keeta;

public static class KeetaFlyweight
{
    public static KeetaOnlineServiceSettings? OnlineSettings { get; set; }
}
