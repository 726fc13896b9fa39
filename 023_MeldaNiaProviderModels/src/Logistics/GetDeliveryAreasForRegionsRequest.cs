/*
 * Authenticated form-urlencoded GET keyed by a merchant id. The merchant constructor chains to the
 * token-only one before it assigns MerchantId.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Logistics
{
    public class GetDeliveryAreasForRegionsRequest : Request
    {
        public string MerchantId { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays 0 unless the caller assigns it.
        /// </summary>
        public int TimeZone { get; set; }

        public GetDeliveryAreasForRegionsRequest(string merchantId, string accessToken)
            : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetDeliveryAreasForRegionsRequest(string accessToken)
        {
            Method = RequestMethod.GET;
            ContentType = ContentType.FormUrlEncoded;

            AddBearerAuthentication(accessToken);
        }
    }
}
