using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.Keeta.Services.Authorization.Models;

// Modelo interno apenas para o consumer processar resposta do endpoint /oauth/authorization/url
internal class AuthorizationUrl
{
    [JsonPropertyName("merchantAuthorizationUrl")]
    public string? MerchantAuthorizationUrl { get; set; }
}
