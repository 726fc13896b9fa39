/*
 * Builds an authenticated JSON GET for the merchant named by MerchantId.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class GetMerchantRequest : Request
    {
        public Guid MerchantId { get; set; }

        public GetMerchantRequest(string accessToken, Guid merchantId)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.GET;
            this.AddBearerAuthentication(accessToken);
            this.MerchantId = merchantId;
        }
    }
}
