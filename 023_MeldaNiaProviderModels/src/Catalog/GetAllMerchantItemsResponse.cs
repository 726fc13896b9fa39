/*
 * List of merchant items plus a TotalItems count; nothing here keeps that count in step with the
 * list's Count.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetAllMerchantItemsResponse : Response
    {
        public List<MerchantItem> MerchantItems { get; set; }
        public int TotalItems { get; set; }
    }
}
