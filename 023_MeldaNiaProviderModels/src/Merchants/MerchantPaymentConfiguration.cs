/*
 * Tree of payment settings. At the top are flags for online and offline payment, each paired with
 * its own sub-configuration. The online part splits further into Pix and credit card, each with
 * its own flag and configuration object. The offline part and the Pix part each hold a list of
 * payment methods.
 */
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantPaymentConfiguration
    {
        public bool ChargeForTheHighestAmount { get; set; }
        public string PaymentHubToken { get; set; }

        public bool OnlinePaymentEnabled { get; set; }
        public bool OffinePaymentEnabled { get; set; }

        /// <summary>
        /// Enable flags and sub-configurations are separate members. A flag can therefore be false
        /// while its configuration object is still present, and the reverse is also possible.
        /// </summary>
        public MerchantPaymentOnlineConfiguration OnlineConfiguration { get; set; }
        public MerchantPaymentOfflineConfiguration OfflineConfiguration { get; set; }
    }

    public class MerchantPaymentOfflineConfiguration
    {
        public IList<MerchantPaymentMethod> PaymentMethods { get; set; }
    }

    public class MerchantPaymentOnlineConfiguration
    {
        public bool PixEnabled { get; set; }
        public bool CreditCardEnabled { get; set; }

        public MerchantPixPaymentOnlineConfiguration PixConfiguration { get; set; }
        public MerchantCreditCardPaymentOnlineConfiguration CreditCardConfiguration { get; set; }
    }

    /// <summary>
    /// Pix settings: a provider name string and the payment methods offered through that provider.
    /// </summary>
    public class MerchantPixPaymentOnlineConfiguration
    {
        public string Provider { get; set; }
        public IList<MerchantPaymentMethod> PaymentMethods { get; set; }
    }
}
