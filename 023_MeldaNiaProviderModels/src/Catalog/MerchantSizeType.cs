/*
 * A named size type for a merchant, with internal and external ids. CreatedAt defaults to local
 * now, and the update and delete stamps stay null until set.
 */
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantSizeType
    {
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public MerchantSizeType()
        {
        }

        public string Id { get; set; }
        public int ExternalId { get; set; }
        public string MerchantId { get; set; }
        public string Name { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
