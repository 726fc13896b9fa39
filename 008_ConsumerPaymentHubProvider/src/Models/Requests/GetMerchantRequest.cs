/*
 * Builds a GET request for one merchant by its id, authenticated by the app token alone with no
 * user token.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetMerchantRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantRequest(string merchantId, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            MerchantId = merchantId;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
