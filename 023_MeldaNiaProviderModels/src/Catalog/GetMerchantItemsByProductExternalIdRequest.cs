/*
 * GET request for a merchant's items linked to one integer product external id.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsByProductExternalIdRequest : Request
    {
        public string MerchantId { get; set; }
        public int ProductExternalId { get; set; }
        /// <summary>
        /// The constructor does not set OnlyActive, so it stays null unless assigned afterwards,
        /// the same as in the all-items and by-size requests.
        /// </summary>
        public bool? OnlyActive { get; set; }

        public GetMerchantItemsByProductExternalIdRequest(string accessToken, string merchantId, int productExternalId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
            ProductExternalId = productExternalId;
        }
    }
}
