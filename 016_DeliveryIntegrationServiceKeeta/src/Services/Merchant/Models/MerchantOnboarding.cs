/*
 * Onboarding payload built and parsed by PutMerchantOnboardingAsync. With no JsonPropertyName,
 * each property name is used verbatim as its JSON name.
 */
namespace DeliveryIntegration.Service.Keeta.Services.Merchant.Models
{
    public class MerchantOnboarding
    {
        public MerchantUrl merchantURL { get; set; }

        public string ordersWebhookURL { get; set; }

        public int keetaMerchantId { get; set; }
    }

    public class MerchantUrl
    {
        public string baseURL { get; set; }
        public string apiKey { get; set; }
    }
}
