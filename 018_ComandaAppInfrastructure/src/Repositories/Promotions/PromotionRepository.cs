/*
 * Reads promotion data for product details through ConsumerDbContext, skipping soft-deleted rows
 * (DeleteDate set) on links, promotions and schedules. Product-facing queries keep only promotions
 * whose Status is "Ativa" and whose MobileCommand equals 1. ProductHasActivePromotionAsync applies
 * the same conditions as the list query, so the two agree. Every query that returns entities uses
 * AsNoTracking, so the results are detached from the context.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Promotions;
using ComandaApp.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore;

namespace ComandaApp.Infrastructure.Repositories.Promotions
{
    public class PromotionRepository : IReadOnlyPromotionRepository
    {
        private readonly ConsumerDbContext _dbContext;

        public PromotionRepository(ConsumerDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The filter runs on the link rows. Then the promotion and only its undeleted schedules
        /// are loaded. Results come newest promotion first by InsertDate, so the first element is
        /// the most recently inserted promotion.
        /// </summary>
        public async Task<List<PromotionProductDetail>> GetActivePromotionsWithScheduleAsync(int productDetailId)
        {
            return await _dbContext.PromotionProductDetails
                .AsNoTracking()
                .Where(pp => pp.ProductDetailId == productDetailId
                             && !pp.DeleteDate.HasValue
                             && pp.Promotion.Status == "Ativa"
                             && !pp.Promotion.DeleteDate.HasValue)
                .Include(pp => pp.Promotion)
                    .ThenInclude(p => p.PromotionSchedules.Where(ps => !ps.DeleteDate.HasValue))
                .Where(p => p.Promotion.MobileCommand == 1)
                .OrderByDescending(pp => pp.Promotion.InsertDate)
                .ToListAsync();
        }
    
        /// <summary>
        /// Returns undeleted schedules sorted by weekday, then start time. The promotion's own
        /// status and DeleteDate are not checked here.
        /// </summary>
        public async Task<List<PromotionSchedule>> GetPromotionScheduleAsync(int promotionId)
        {
            return await _dbContext.PromotionSchedules
                .AsNoTracking()
                .Where(ps => ps.PromotionId == promotionId && !ps.DeleteDate.HasValue)
                .OrderBy(ps => ps.DayOfWeek)
                .ThenBy(ps => ps.StartTime)
                .ToListAsync();
        }

        /// <summary>
        /// Same conditions as GetActivePromotionsWithScheduleAsync, evaluated as an existence check
        /// without loading any rows.
        /// </summary>
        public async Task<bool> ProductHasActivePromotionAsync(int productDetailId)
        {
            return await _dbContext.PromotionProductDetails
                .AnyAsync(pp => pp.ProductDetailId == productDetailId
                                && !pp.DeleteDate.HasValue
                                && pp.Promotion.Status == "Ativa"
                                && !pp.Promotion.DeleteDate.HasValue
                                && pp.Promotion.MobileCommand == 1);
        }

        /// <summary>
        /// Returns null when the id is missing or the promotion is soft-deleted. Status is not
        /// checked, so inactive promotions are returned too.
        /// </summary>
        public async Task<Promotion?> GetPromotionByIdAsync(int promotionId)
        {
            return await _dbContext.Promotions
                .AsNoTracking()
                .Include(p => p.PromotionSchedules.Where(ps => !ps.DeleteDate.HasValue))
                .FirstOrDefaultAsync(p => p.Id == promotionId && !p.DeleteDate.HasValue);
        }
    }
}
