using DeliveryIntegration.Domain.Enumerators;
using System;

namespace DeliveryIntegration.Domain.Models.OpenDelivery
{
    /// <summary>
    /// Credenciais de um parceiro de logística Open Delivery e o token obtido com elas (prazo em
    /// UTC).
    /// </summary>
    public class OpenDeliveryConfig
    {
        public OpenDeliveryOriginProvider? Provider { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string MerchantId { get; set; }
        public string AuthToken { get; set; }
        public DateTime? TokenExpiresIn { get; set; }
    }

    /// <summary>
    /// Loja enviada ao hub de pedidos para vincular ou remover um serviço de logística.
    /// </summary>
    public class MerchantDto
    {
        public short ProviderID { get; set; }
        public short? SubProviderID { get; set; }
        public string MerchantID { get; set; }
        public string Name { get; set; }
    }
}
