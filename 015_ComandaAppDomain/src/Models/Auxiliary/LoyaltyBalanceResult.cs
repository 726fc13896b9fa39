/*
 * Pairs a campaign name with a decimal balance and a description, both strings defaulting to
 * empty.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class LoyaltyBalanceResult
{
    public string CampaignName { get; set; } = string.Empty;
    public decimal Balance { get; set; }
    public string Description { get; set; } = string.Empty;
}
