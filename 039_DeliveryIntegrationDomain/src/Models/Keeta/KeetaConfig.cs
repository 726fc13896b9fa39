using System;

namespace DeliveryIntegration.Domain.Models.Keeta
{
    /// <summary>
    /// Dados da autorização da loja na Keeta e os tokens obtidos com ela.
    /// </summary>
    public class KeetaConfig
    {
        public string AuthorizationCode { get; set; }
        public string AuthorizationId { get; set; }
        public string MerchantId { get; set; }
        public string AuthToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? TokenExpiresIn { get; set; }
        public DateTime? TokenCreatedAt { get; set; }
    }

    /// <summary>
    /// Token devolvido pela troca do código de autorização ou pela renovação; o prazo vem em
    /// segundos.
    /// </summary>
    public class KeetaToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public long? TokenExpirationTime { get; set; }
    }
}
