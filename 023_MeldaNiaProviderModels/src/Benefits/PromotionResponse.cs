/*
 * Returns a single promotion on the shared Response base. Unlike Promotion, it has no
 * VisibleLevel.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PromotionResponse : Response
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public IList<PromotionSchedule> Schedules { get; set; }
        public IList<PromotionProduct> Products { get; set; }
    }
}
