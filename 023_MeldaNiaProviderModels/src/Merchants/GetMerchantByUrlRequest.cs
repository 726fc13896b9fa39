using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    /// <summary>
    /// O endereço vai na query string, e a API escolhe o estabelecimento por ele.
    /// </summary>
    public class GetMerchantByUrlRequest : Request
    {
        public string Url { get; set; }

        public GetMerchantByUrlRequest(string accessToken, string url) : this(accessToken)
        {
            Url = url;
        }

        public GetMerchantByUrlRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
