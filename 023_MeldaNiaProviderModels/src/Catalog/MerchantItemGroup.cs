using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MeldaNia.Provider.Models.Catalog
{
    /// <summary>
    /// A group of choices offered on an item, such as a set of complements. It holds the option
    /// rows in ItemOptionsGroup.
    /// </summary>
    public class MerchantItemGroup
    {
        /// <summary>
        /// The default is local time, taken when the object is constructed. A deserialized value
        /// overwrites it.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public MerchantItemGroup()
        {
            // Starts empty so that a group with no options is never null.
            ItemOptionsGroup = new List<MerchantItemOptionGroup>();
        }

        public string Id { get; set; }
        public string MerchantId { get; set; }
        public string ItemId { get; set; }
        public int? GroupExternalId { get; set; }
        public GroupingType GroupingType { get; set; }
        public string Name { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? Price { get; set; }
        public int? QuestionExternalId { get; set; }

        /// <summary>
        /// The data annotation limits Description to 80 characters. It is enforced only where
        /// annotations are validated.
        /// </summary>
        [StringLength(80)]
        public string Description { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// Both answer limits are nullable. A null value means no limit was sent.
        /// </summary>
        public int? MinQtyAnswer { get; set; } //Normalmente o valor mínimo que o cliente pode escolher no grupo.
        public int? MaxQtyAnswer { get; set; } //Normalmente o valor máximo que o cliente pode escolher no grupo.
        public decimal? MinQtyItems { get; set; } //Normalmente o valor de availableQantity do produto pai.
        public decimal? MaxQtyItems { get; set; } //Normalmente o valor de qtyLimit do produto pai.
        public bool IsRequired { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }

        public IList<MerchantItemOptionGroup> ItemOptionsGroup { get; set; }
    }
}
