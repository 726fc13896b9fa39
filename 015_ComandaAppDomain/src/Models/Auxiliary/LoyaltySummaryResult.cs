/*
 * Flags whether any campaign is active and lists balances, starting with an empty list.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class LoyaltySummaryResult
{
    public bool HasActiveCampaigns { get; set; }
    public List<LoyaltyBalanceResult> Balances { get; set; } = new();
}
