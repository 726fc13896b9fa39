/*
 * Numeric campaign kinds: points and stamps share 0, cashback is 1.
 */
namespace ComandaApp.Domain.Enums;

public enum RewardCampaignType
{
    PointsStamps = 0,
    Cashback = 1,
}
