using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET for one promotion or all promotions. The constructors chain toward the parameterless
    /// one.
    /// </summary>
    public class GetPromotionRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento para recuperar as promoções.
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Identificador da Promoção de desconto para recuperar os dados.
        /// </summary>
        public string PromotionId { get; set; }

        /// <summary>
        /// Recupera uma promoção específica.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        /// <param name="promotionId">Identificador da Promoção</param>
        public GetPromotionRequest(string accessToken, string merchantId, string promotionId) : this(accessToken, promotionId)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// Recupera uma promoção específica.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="promotionId">Identificador da Promoção</param>
        public GetPromotionRequest(string accessToken, string promotionId) : this(accessToken)
        {
            PromotionId = promotionId;
        }

        /// <summary>
        /// Recupera todas as Promoções.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        public GetPromotionRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Sets no token.
        /// </summary>
        public GetPromotionRequest()
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;
        }
    }
}
