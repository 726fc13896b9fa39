/*
 * Authenticated JSON POST asking whether a merchant can accept an order at a given date and time,
 * optionally narrowed by a delivery time or a fee id.
 */
using Consumer.Providers.Application.Models;
using System;

namespace MeldaNia.Provider.Models.Merchants
{
    public class ValidateMerchantScheduleRequest : Request
    {
        public string MerchantId { get; set; }

        public int? DeliveryTimeMinutes { get; set; }

        public int? DeliveryFeeId { get; set; }

        /// <summary>
        /// Not nullable, so if it is never assigned it stays DateTime.MinValue.
        /// </summary>
        public DateTime ScheduleDateTime { get; set; }
        
        public bool OnlyAvailableSchedules { get; set; }

        /// <summary>
        /// Chains to the token-only constructor first, then sets MerchantId.
        /// </summary>
        public ValidateMerchantScheduleRequest(string merchantId, string accessToken)
            : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public ValidateMerchantScheduleRequest(string accessToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);
        }
    }
}
