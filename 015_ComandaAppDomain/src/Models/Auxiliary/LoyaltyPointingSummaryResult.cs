/*
 * Holds a campaign name with text descriptions of the earned amount and the final balance, all
 * defaulting to empty.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class LoyaltyPointingSummaryResult
{
    public string CampaignName { get; set; } = string.Empty;
    public string TotalEarnedDescription { get; set; } = string.Empty;
    public string FinalBalanceDescription { get; set; } = string.Empty;
}
