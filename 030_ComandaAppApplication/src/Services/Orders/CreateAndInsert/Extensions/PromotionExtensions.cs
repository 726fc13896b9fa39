/*
 * Decides whether a promotion applies right now. It must have status "Ativa", and if it has
 * schedules, today's entry must cover the current local time.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert.Extensions
{
    /// <summary>
    /// Extension methods para Promotion entity.
    /// </summary>
    public static class PromotionExtensions
    {
        /// <summary>
        /// Verifica se a promoção está ativa no momento atual.
        /// </summary>
        public static bool IsActiveNow(this Promotion promotion)
        {
            if (promotion.Status != "Ativa")
                return false;

            // A promotion with no schedules runs at all times.
            if (promotion.PromotionSchedules == null || promotion.PromotionSchedules.Count == 0)
                return true;

            var now = DateTime.Now;
            int currentDayOfWeek = (int)now.DayOfWeek;
            var currentTime = now.TimeOfDay;

            // Only the first schedule found for today is checked. Both bounds are inclusive, so an
            // 18:00–22:00 entry still matches at exactly 22:00.
            var schedule = promotion.PromotionSchedules.FirstOrDefault(ps => ps.DayOfWeek == currentDayOfWeek);
            if (schedule == null) return false;

            return currentTime >= schedule.StartTime && currentTime <= schedule.EndTime;
        }
    }
}
