/*
 * Tells whether any campaign is active and lists the point balance of each campaign.
 */
namespace ComandaApp.Application.Common.Aggregates;

public class RewardSummaryAggregates
{
    public bool HasActiveCampaigns { get; set; }
    public List<RewardBalanceAggregates> Balances { get; set; } = new();
}
