/*
 * Response listing merchants found for an address. Each entry has a delivery fee, a fee id, a
 * delivery time and an optional pause window.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetMerchantsByAddressResponse : Response
    {
        public IList<MerchantFeeResponse> Merchants { get; set; }
    }

    public class MerchantFeeResponse
    {
        public string MerchantId { get; set; }
        public string Name { get; set; }
        public string FeeId { get; set; }
        /// <summary>
        /// Decimal, like the Price fields on the delivery area types.
        /// </summary>
        public decimal DeliveryFee { get; set; }
        public int DeliveryTimeMinutes { get; set; }
        public DateTime? TemporaryPauseStart { get; set; }
        public DateTime? TemporaryPauseEnd { get; set; }
    }
}
