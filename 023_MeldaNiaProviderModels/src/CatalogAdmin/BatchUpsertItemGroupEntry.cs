/*
 * Carries one item group for a batch upsert request. Every field is nullable, so any of them may
 * be omitted. GroupingType is the enum from the Catalog namespace, which is why that using is
 * here.
 */
using System;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertItemGroupEntry
    {
        public Guid? Id { get; set; }

        public Guid? ItemId { get; set; }

        public GroupingType? GroupingType { get; set; }

        public string Name { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? Price { get; set; }

        public string Description { get; set; }

        public int? SortIndex { get; set; }

        /// <summary>
        /// The answer bounds are whole numbers, whereas MinQtyItems and MaxQtyItems below are
        /// decimals and can hold fractional quantities such as 1.5.
        /// </summary>
        public int? MinQtyAnswer { get; set; }

        public int? MaxQtyAnswer { get; set; }

        public decimal? MinQtyItems { get; set; }

        public decimal? MaxQtyItems { get; set; }

        public bool? IsRequired { get; set; }

        public int? GroupExternalId { get; set; }

        public int? QuestionExternalId { get; set; }
    }
}
