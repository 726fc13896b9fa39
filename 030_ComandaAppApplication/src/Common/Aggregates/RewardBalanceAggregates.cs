namespace ComandaApp.Application.Common.Aggregates;

/// <summary>
/// Saldo de pontos acumulados por campanha
/// </summary>
public class RewardBalanceAggregates
{
    public decimal Balance { get; set; }
    public string CampaignName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
}
