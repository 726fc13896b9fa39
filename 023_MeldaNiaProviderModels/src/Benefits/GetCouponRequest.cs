using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET with form-url-encoded parameters. The constructors chain so that each one adds one
    /// filter.
    /// </summary>
    public class GetCouponRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento para recuperar os cupons.
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// Identificador do Cupom de desconto para recuperar os dados.
        /// </summary>
        public long? CouponId { get; set; }
        /// <summary>
        /// Nome do cupom de desconto.
        /// </summary>
        public string CouponName { get; set; }

        /// <summary>
        /// Recupera um Cupom por nome.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        /// <param name="couponName">Nome do Cupom</param>
        public GetCouponRequest(string accessToken, string merchantId, string couponName) : this(accessToken, merchantId)
        {
            // Runs after the merchant constructor, so both MerchantId and CouponName are set.
            CouponName = couponName;
        }

        /// <summary>
        /// Recupera todos os Cupons do Estabelecimento.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        public GetCouponRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// Recupera todos os Cupons.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        public GetCouponRequest(string accessToken) : this()
        {
            // The parameterless constructor runs first, so the method and content type are set
            // before the token is added.
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Sets no token. Callers that use this constructor must authenticate in some other way.
        /// </summary>
        public GetCouponRequest()
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;
        }
    }
}
