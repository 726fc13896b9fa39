using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET for merchant data with a bearer token.
    /// </summary>
    public class GetMerchantRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Recupera os dados do Estabelecimento atraves do token de acesso.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        public GetMerchantRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// Exclusivo para serviços de serviços.
        /// </summary>
        /// <param name="accessToken">Token do serviço.</param>
        public GetMerchantRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
