/*
 * Items matching the product external id, with a TotalItems count carried separately from the
 * list.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsByProductExternalIdResponse : Response
    {
        public List<MerchantItem> MerchantItems { get; set; }
        public int TotalItems { get; set; }
    }
}
