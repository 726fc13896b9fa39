using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    /// <summary>
    /// Pede o pacote de pedidos pendentes do estabelecimento do token.
    /// </summary>
    public class SendPollingMerchantRequest : Request
    {
        public SendPollingMerchantRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
