/*
 * Holds the merchant's item images as MerchantItemImage records; the list starts as null.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsImagesResponse : Response
    {
        public List<MerchantItemImage> Images { get; set; }
    }
}
