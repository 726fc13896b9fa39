/*
 * Promotion reads: active promotions with schedules for a product detail, one promotion's
 * schedule, an existence check, and lookup by id.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Promotions;

public interface IReadOnlyPromotionRepository
{
    Task<List<PromotionProductDetail>> GetActivePromotionsWithScheduleAsync(int productDetailId);
    Task<List<PromotionSchedule>> GetPromotionScheduleAsync(int promotionId);
    Task<bool> ProductHasActivePromotionAsync(int productDetailId);
    Task<Promotion?> GetPromotionByIdAsync(int promotionId);
}
