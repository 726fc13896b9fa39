/*
 * Items found for the size, plus a TotalItems count that nothing here ties to the list length.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsBySizeIdResponse : Response
    {
        public List<MerchantItem> MerchantItems { get; set; }
        public int TotalItems { get; set; }
    }
}
