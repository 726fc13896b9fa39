namespace DeliveryIntegration.Service.Consumer.Models.Keeta.Auth
{
    /// <summary>Troca do código de autorização por token.</summary>
    public class KeetaAuthorizationTokenSettings
    {
        public string AuthorizationCode { get; set; }
    }

    /// <summary>Renovação do token pelo refresh token.</summary>
    public class KeetaRefreshTokenSettings
    {
        public string RefreshToken { get; set; }
    }
}
