/*
 * Builds a JSON POST request that rewards a loyalty campaign on an order. It has the same order,
 * merchant, customer, amount and item fields as the redeem request.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class RewardLoyaltyCampaignRequest : Request
    {
        public string OrderId { get; set; }
        public long OrderCode { get; set; }
        public string MerchantId { get; set; }
        public long MerchantCode { get; set; }
        public long CustomerId { get; set; }
        public string CustomerLoginSource { get; set; }
        /// <summary>
        /// Null when no campaign is named. Cashback likewise stays null unless it is set.
        /// </summary>
        public long? LoyaltyCampaignId { get; set; }
        public decimal? Cashback { get; set; }
        public decimal ItemsPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public string OrderStatus { get; set; }
        public IEnumerable<LoyaltyCampaignItem> Items { get; set; }

        /// <summary>
        /// Sets JSON and POST through this() before the token is applied.
        /// </summary>
        public RewardLoyaltyCampaignRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        public RewardLoyaltyCampaignRequest()
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
