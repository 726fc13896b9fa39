/*
 * Featured items grouped by category. Each CategorySummary carries its Guid id, name, active flag
 * and sort position, plus the MerchantItemSummary entries under it.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetFeaturedItemsResponse : Response
    {
        public IEnumerable<CategorySummary> Categories { get; set; }
    }

    public class CategorySummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int SortIndex { get; set; }
        public IEnumerable<MerchantItemSummary> Items { get; set; }
    }
}
