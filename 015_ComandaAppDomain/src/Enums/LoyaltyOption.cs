/*
 * Loyalty results for an order. They are numbered from 1, so zero matches no member.
 */
namespace ComandaApp.Domain.Enums
{
    public enum LoyaltyOption
    {
        OrderNotEligible = 1,
        NoCampaigns = 2,
        NoPointsGenerated = 3,
        PointingPerformed = 4
    }
}
