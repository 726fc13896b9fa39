/*
 * Builds a JSON POST request that describes an order for a loyalty campaign redemption: order and
 * merchant ids and codes, customer, amounts, status and items. Its fields and constructors match
 * those of the validate and reward requests.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class RedeemLoyaltyCampaignRequest : Request
    {
        public string OrderId { get; set; }
        public long OrderCode { get; set; }
        public string MerchantId { get; set; }
        public long MerchantCode { get; set; }
        public long CustomerId { get; set; }
        public string CustomerLoginSource { get; set; }
        /// <summary>
        /// LoyaltyCampaignId and Cashback are nullable and may be left unset, while ItemsPrice and
        /// TotalAmount default to 0.
        /// </summary>
        public long? LoyaltyCampaignId { get; set; }
        public decimal? Cashback { get; set; }
        public decimal ItemsPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public string OrderStatus { get; set; }
        public IEnumerable<LoyaltyCampaignItem> Items { get; set; }

        /// <summary>
        /// Chains to this() so that JSON and POST are set before the token is applied.
        /// </summary>
        public RedeemLoyaltyCampaignRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        public RedeemLoyaltyCampaignRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
