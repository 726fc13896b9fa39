/*
 * Builds a GET request for a merchant's schedules. Both constructors set form-encoded content, GET
 * and the bearer token, and only the two-argument one also fills MerchantId.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantSchedulesRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantSchedulesRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetMerchantSchedulesRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
