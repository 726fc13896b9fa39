/*
 * Reports success, amount earned and final balance; Campaign starts as null!, so it must be
 * assigned before it is read.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class LoyaltyOrderSummaryResult
{
    public bool Success { get; set; }
    public decimal TotalEarned { get; set; }
    public decimal FinalBalance { get; set; }
    public CampaignResult Campaign { get; set; } = null!;
}
