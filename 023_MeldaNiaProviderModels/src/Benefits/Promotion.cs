/*
 * Describes one promotion: where it is visible, its weekly schedules and the products it
 * discounts.
 */
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class Promotion
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// An unset value reads as Both, because Both is 0.
        /// </summary>
        public PromotionVisibleLevel VisibleLevel { get; set; }
        public IList<PromotionSchedule> Schedules { get; set; }
        public IList<PromotionProduct> Products { get; set; }
    }
}
