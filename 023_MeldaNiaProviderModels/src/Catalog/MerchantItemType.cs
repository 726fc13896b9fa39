/*
 * A named catalog item type keyed by an integer id. CreatedAt defaults to the local time at which
 * the instance is created.
 */
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantItemType
    {
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public MerchantItemType()
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
