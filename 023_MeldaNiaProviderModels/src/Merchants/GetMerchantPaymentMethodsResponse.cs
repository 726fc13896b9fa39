/*
 * Reports whether online and offline payment are enabled, each with its own configuration object,
 * and whether to charge the highest amount. Nothing here ties the flags to their configurations.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantPaymentMethodsResponse : Response
    {
        public bool ChargeForTheHighestAmount { get; set; }
        public bool OnlinePaymentEnabled { get; set; }
        public bool OffinePaymentEnabled { get; set; }
        public MerchantPaymentOnlineConfiguration OnlineConfiguration { get; set; }
        public MerchantPaymentOfflineConfiguration OfflineConfiguration { get; set; }
    }
}
