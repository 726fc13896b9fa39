/*
 * Scheduled-order rules: whether scheduling is allowed, whether it is allowed while closed, the
 * interval between slots and a cap on orders per interval.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantScheduleConfiguration
    {
        public bool SchedulingOrdersAllowed { get; set; }
        public bool SchedulingOrdersOnClosedAllowed { get; set; }
        /// <summary>
        /// An int here, while MerchantDateSchedules holds its interval as a TimeSpan.
        /// </summary>
        public int IntervalBetweenSchedules { get; set; }
        public int MaximumQuantityOfScheduledOrdersPerInterval { get; set; }
    }
}
