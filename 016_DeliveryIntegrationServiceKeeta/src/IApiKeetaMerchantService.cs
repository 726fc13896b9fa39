/*
 * Raw merchant API contract returning SendResult. MerchantKeetaService calls it with a token from
 * IAuthKeetaService, logs CurlContent afterwards and parses the SendResult content itself.
 */
using Consumer.CommonObjects.Logging;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IApiKeetaMerchantService
    {
        bool WriteLog { get; set; }

        ILogger? Logger { get; set; }

        string CurlContent { get; }

        Task<SendResult> GetAuthorizedMerchantStoresAsync(string token, string authId);

        Task<SendResult> PutMerchantOnboardingAsync(string token, string merchantId, MerchantOnboarding onboardingRequest);
    }
}
