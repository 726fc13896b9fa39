/*
 * One weekly time window for a coupon: a weekday with start and end times of day, tied to the
 * coupon by CouponId.
 */
using System;

namespace MeldaNia.Provider.Models.Benefits
{
    public class CouponSchedule
    {
        public int Id { get; set; }
        public int CouponId { get; set; }
        public int ExternalId { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
    }
}
