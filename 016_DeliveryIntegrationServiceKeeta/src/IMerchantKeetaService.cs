/*
 * Merchant operations that take no arguments; the implementation reads the token and configured
 * IDs itself and reports failure inside the SingleResponse.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IMerchantKeetaService
    {
        Task<SingleResponse<MerchantStoreList>> GetAuthorizedStoresAsync();
        Task<SingleResponse<MerchantOnboarding>> PutMerchantOnboardingAsync();
    }
}
