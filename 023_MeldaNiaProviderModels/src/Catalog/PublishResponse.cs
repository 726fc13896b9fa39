/*
 * Reply to a catalog publish: the items that failed, each with its ErrorType, plus separate error
 * counts for categories, size types, sizes, items, item groups and option groups.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishResponse : Response
    {
        public List<PublishMerchantItemViewModel> MerchantItemsError { get; set; }

        public int MerchantCategoriesErrorCount { get; set; }
        public int MerchantSizeTypesErrorCount { get; set; }
        public int MerchantSizesErrorCount { get; set; }
        public int MerchantItemsErrorCount { get; set; }
        public int MerchantItemGroupsErrorCount { get; set; }
        public int MerchantItemOptionsGroupErrorCount { get; set; }
    }
}
