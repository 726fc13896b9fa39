/*
 * Describes loyalty results for an order: campaign lines with earned and balance values as
 * strings, and a summary with decimal totals.
 */
namespace ComandaApp.Contracts.Responses.Orders.Reward;

public class CampaignsResponse
{
    public string Description { get; set; } = string.Empty;
    /// <summary>
    /// Earned and Balance are strings here, while the summary below uses decimals.
    /// </summary>
    public string Earned { get; set; } = string.Empty;
    public string Balance { get; set; } = string.Empty;
}

public class RewardOrderSummaryResponse
{
    public bool Success { get; set; }
    public decimal TotalEarned { get; set; }
    public decimal FinalBalance { get; set; }
    public CampaignResponse? Campaign { get; set; }
}

public class RewardsOrderResponse
{
    public string? ClientName { get; set; }
    public List<CampaignsResponse> Campaigns { get; set; } = [];
}
