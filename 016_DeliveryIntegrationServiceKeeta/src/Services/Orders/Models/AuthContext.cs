/*
 * Two string values, both starting empty rather than null.
 */
namespace DeliveryIntegration.Service.Keeta.Services.Orders.Models;

public class AuthContext
{
    public string AuthorizationToken { get; set; } = string.Empty;
    public string PollingMerchants { get; set; } = string.Empty;
}
