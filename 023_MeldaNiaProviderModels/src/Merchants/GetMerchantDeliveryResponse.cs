/*
 * Splits a merchant's delivery settings into separate objects for area, options and timming, plus
 * a list of fees and a deliveryman-tracking flag. Any group the reply omits stays null.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantDeliveryResponse : Response
    {
        public bool DeliverymanTrackingEnabled { get; set; }
        public MerchantDeliveryAreaConfiguration DeliveryArea { get; set; }
        public MerchantDeliveryOptionsConfiguration DeliveryOptions { get; set; }
        public MerchantDeliveryTimmingConfiguration DeliveryTimming { get; set; }
        public IList<MerchantDeliveryFeeConfiguration> DeliveryFees { get; set; }
    }
}
