/*
 * GET request for a merchant's items of one size.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsBySizeIdRequest : Request
    {
        public string MerchantId { get; set; }
        /// <summary>
        /// The size id is a string here, while GetMerchantItemResponse exposes SizeId as a nullable
        /// Guid, so chaining the two needs a conversion.
        /// </summary>
        public string SizeId { get; set; }
        public bool? OnlyActive { get; set; }

        public GetMerchantItemsBySizeIdRequest(string accessToken, string merchantId, string sizeId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
            SizeId = sizeId;
        }
    }
}
