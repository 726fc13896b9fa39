/*
 * Describes an item group as the admin API returns it, and serves as the Data of
 * BatchUpsertItemGroupResponse results. Id, ItemId, GroupingType, SortIndex, IsRequired and
 * Deleted are non-nullable here, although the entry allows null for most of them. The external
 * ids, quantity and price bounds, and UpdatedAt stay nullable.
 */
using System;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class ItemGroupAdminModel
    {
        public Guid Id { get; set; }

        public Guid ItemId { get; set; }

        public int? GroupExternalId { get; set; }

        public GroupingType GroupingType { get; set; }

        public string Name { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? Price { get; set; }

        public int? QuestionExternalId { get; set; }

        public string Description { get; set; }

        public int SortIndex { get; set; }

        public int? MinQtyAnswer { get; set; }

        public int? MaxQtyAnswer { get; set; }

        public decimal? MinQtyItems { get; set; }

        public decimal? MaxQtyItems { get; set; }

        public bool IsRequired { get; set; }

        public bool Deleted { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
