/*
 * Holds the values read from an authorization callback query; MapAuthEvent requires only AuthCode.
 */
namespace DeliveryIntegration.Service.Keeta.Services.Authorization.Models;

public class AuthEventData
{
    public long AppId { get; set; }

    public string? AuthCode { get; set; }

    public string? AuthId { get; set; }

    public long? MerchantId { get; set; }

    public long? Timestamp { get; set; }
}
