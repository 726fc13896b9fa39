/*
 * Builds a JSON POST request that validates a loyalty campaign against an order. It is shaped like
 * the redeem and reward requests.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class ValidateLoyaltyCampaignRequest : Request
    {
        public string OrderId { get; set; }
        public long OrderCode { get; set; }
        public string MerchantId { get; set; }
        public long MerchantCode { get; set; }
        public long CustomerId { get; set; }
        public string CustomerLoginSource { get; set; }
        public long? LoyaltyCampaignId { get; set; }
        public decimal? Cashback { get; set; }
        public decimal ItemsPrice { get; set; }
        /// <summary>
        /// Not nullable, so an amount that is left unset reads as 0 rather than null.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public string OrderStatus { get; set; }
        public IEnumerable<LoyaltyCampaignItem> Items { get; set; }

        /// <summary>
        /// Chains to this() first. The parameterless form leaves authentication to the caller.
        /// </summary>
        public ValidateLoyaltyCampaignRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        public ValidateLoyaltyCampaignRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
