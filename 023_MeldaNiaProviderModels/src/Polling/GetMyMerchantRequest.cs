using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    /// <summary>
    /// O estabelecimento vem do token de acesso.
    /// </summary>
    public class GetMyMerchantRequest : Request
    {
        public GetMyMerchantRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
