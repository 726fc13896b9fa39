/*
 * GET request for all items of one merchant, authenticated with the bearer token.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetAllMerchantItemsRequest : Request
    {
        public string MerchantId { get; set; }
        /// <summary>
        /// The constructor does not set OnlyActive, so it stays null unless the caller assigns it
        /// after construction.
        /// </summary>
        public bool? OnlyActive { get; set; }

        public GetAllMerchantItemsRequest(string accessToken, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
        }
    }
}
