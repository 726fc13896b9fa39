/*
 * Builds an authenticated JSON POST carrying the featured categories to publish. The constructor
 * sets the method, content type and bearer token, then stores the categories as given.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Catalog
{
    public class PublishFeaturedItemsRequest : Request
    {
        public IEnumerable<MerchantFeaturedCategory> Categories { get; set; }

        public PublishFeaturedItemsRequest(string accessToken, IEnumerable<MerchantFeaturedCategory> categories)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);

            Categories = categories;
        }
    }
}
