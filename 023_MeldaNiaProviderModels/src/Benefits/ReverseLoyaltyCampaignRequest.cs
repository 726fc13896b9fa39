/*
 * Builds a JSON POST request that reverses a loyalty campaign on an order. Its fields match the
 * redeem request, with RewardedByLoyaltyCampaign added.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class ReverseLoyaltyCampaignRequest : Request
    {
        public string OrderId { get; set; }
        public long OrderCode { get; set; }
        public string MerchantId { get; set; }
        public long MerchantCode { get; set; }
        public long CustomerId { get; set; }
        public string CustomerLoginSource { get; set; }
        public long? LoyaltyCampaignId { get; set; }
        public decimal? Cashback { get; set; }
        /// <summary>
        /// This is three-state: null means the value was not given, which is different from false.
        /// </summary>
        public bool? RewardedByLoyaltyCampaign { get; set; }
        public decimal ItemsPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public string OrderStatus { get; set; }
        public IEnumerable<LoyaltyCampaignItem> Items { get; set; }

        /// <summary>
        /// Runs this() first, then passes the token to AddBearerAuthentication.
        /// </summary>
        public ReverseLoyaltyCampaignRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        public ReverseLoyaltyCampaignRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
