using Consumer.Providers.Application.Models;


namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET for a merchant's loyalty campaigns together with the items that earn points.
    /// </summary>
    public class GetLoyaltyCampaignsWithPurchaseItemsRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento para recuperar as campanhas.
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Tipo da campanha de fidelização para recuperar os dados.
        /// </summary>
        public LoyaltyCampaignType? CampaignType { get; set; }

        /// <summary>
        /// Recupera as campanhas de fidelização do Estabelecimento atraves do token de acesso.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        /// <param name="merchantId">Identificador do Estabelecimento</param>
        public GetLoyaltyCampaignsWithPurchaseItemsRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        /// <summary>
        /// Recupera as campanhas de fidelização do Estabelecimento atraves do token de acesso.
        /// </summary>
        /// <param name="accessToken">Token de acesso à API.</param>
        public GetLoyaltyCampaignsWithPurchaseItemsRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
