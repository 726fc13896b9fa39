/*
 * Describes one weekly time window. StartTime and EndTime are plain strings, so nothing here
 * checks their format.
 */
using System;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PromotionSchedule
    {
        public DayOfWeek DayOfWeek { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
