/*
 * Declares reward handling: processing an order's reward points with an opt-in reprocess flag,
 * plus redemption and cashback queries per contact.
 */
using ComandaApp.Contracts.Responses.Orders.Reward;

namespace ComandaApp.Application.Services.Rewards;

public interface IRewardService
{
    Task<RewardsOrderResponse> ProcessRewardsPoints(
        int orderId,
        bool reprocessOrder = false
    );
    Task<bool> VerifyPointsForRedemption(int contactId);
    Task<decimal> GetCashbackBalance(int contactId);
}
