/*
 * Authenticated form-urlencoded GET for the delivery areas of one merchant.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetMerchantDeliveryAreasRequest : Request
    {
        public string MerchantId { get; set; }

        /// <summary>
        /// Chains to the token-only constructor, so method, content type and bearer header are set
        /// before MerchantId is assigned.
        /// </summary>
        public GetMerchantDeliveryAreasRequest(string merchantId, string accessToken)
            : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetMerchantDeliveryAreasRequest(string accessToken)
        {
            Method = RequestMethod.GET;
            ContentType = ContentType.FormUrlEncoded;

            AddBearerAuthentication(accessToken);
        }
    }
}
