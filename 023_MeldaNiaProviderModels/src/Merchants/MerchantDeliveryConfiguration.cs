/*
 * Groups a merchant's delivery settings: a tracking flag, the area, options and timing
 * sub-configurations, and a list of delivery fees.
 */
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantDeliveryConfiguration
    {
        public bool DeliverymanTrackingEnabled { get; set; }

        /// <summary>
        /// The sub-configurations are references and stay null unless they are supplied.
        /// </summary>
        public MerchantDeliveryAreaConfiguration DeliveryArea { get; set; }
        public MerchantDeliveryOptionsConfiguration DeliveryOptions { get; set; }
        public MerchantDeliveryTimmingConfiguration DeliveryTimming { get; set; }
        public IList<MerchantDeliveryFeeConfiguration> DeliveryFees { get; set; }
    }
}
