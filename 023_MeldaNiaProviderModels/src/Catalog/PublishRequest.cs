/*
 * Builds an authenticated JSON POST carrying merchant items to publish, along with the DeleteAll,
 * IsLastRequest and TotalItems values, all stored as passed. The item sequence is not enumerated
 * here, so a deferred query runs only when Items is read.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishRequest : Request
    {
        public bool IsLastRequest { get; set; }
        public bool DeleteAll { get; set; }
        public int TotalItems { get; set; }
        public IEnumerable<MerchantItem> Items { get; set; }

        public PublishRequest(string accessToken, IEnumerable<MerchantItem> items, bool deleteAll, bool isLastRequest, int totalItems)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            DeleteAll = deleteAll;
            IsLastRequest = isLastRequest;
            Items = items;
            TotalItems = totalItems;
        }
    }
}
