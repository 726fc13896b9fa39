/*
 * Reply listing loyalty campaigns, each giving its id, type string, purchase score and purchase
 * item ids. The outer Response subclass only wraps the list of per-campaign entries.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class GetLoyaltyCampaignsWithPurchaseItemsResponse : Response
    {
        public IList<GetLoyaltyCampaignWithPurchaseItemsResponse> LoyaltyCampaigns { get; set; }
    }

    public class GetLoyaltyCampaignWithPurchaseItemsResponse
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public decimal PurchaseScore { get; set; }
        public IList<string> PurchaseItemsId { get; set; } //Ids dos itens que devem ser comprados para ganhar pontos.
    }
}
