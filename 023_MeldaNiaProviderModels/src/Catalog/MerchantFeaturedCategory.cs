/*
 * A merchant's featured category, with Guid keys, an active flag, timestamps and the
 * MerchantFeaturedItem entries it holds. UpdatedAt and DeletedAt stay null until they are set.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantFeaturedCategory
    {
        public Guid Id { get; set; }
        public Guid MerchantId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public IList<MerchantFeaturedItem> Items { get; set; }
    }
}
