using DeliveryIntegration.Domain.Models.CustomApi;
using DeliveryIntegration.Domain.Models.Didi;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Domain.Models.OpenDelivery;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Configurações de uma integração (um provider, e um sub-provider no caso do Open Delivery),
    /// lidas e salvas pelo IAppSettingsService. Só a seção do provider lido vem preenchida.
    /// </summary>
    public class AppSettingsModel
    {
        public IfoodConfig IfoodConfig { get; set; }
        public KeetaConfig KeetaConfig { get; set; }
        public OpenDeliveryConfig OpenDeliveryConfig { get; set; }
        public DidiConfig DidiConfig { get; set; }
        public DeliveryCustomApiConfig DeliveryCustomApiConfig { get; set; }

        /// <summary>
        /// Marca de desconexão: preenchida quando a plataforma recusou de vez as credenciais; nula
        /// enquanto a integração está conectada.
        /// </summary>
        public DesconexaoModel Desconexao { get; set; }
    }

    public class IfoodConfig
    {
        public string AccessToken { get; set; }
        /// <summary>Ids das lojas separados por vírgula.</summary>
        public string MerchantsIds { get; set; }
    }

    /// <summary>
    /// Quando e por que a integração foi desconectada.
    /// </summary>
    public class DesconexaoModel
    {
        public System.DateTime Data { get; set; }
        public string Motivo { get; set; }
        public string MerchantId { get; set; }
    }
}
