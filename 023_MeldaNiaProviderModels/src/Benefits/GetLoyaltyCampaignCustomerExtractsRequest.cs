using Consumer.Providers.Application.Models;
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// A GET for one customer's loyalty extracts.
    /// </summary>
    public class GetLoyaltyCampaignCustomerExtractsRequest : Request
    {
        /// <summary>
        /// Identificador do Estabelecimento referente aos dados retornados.
        /// </summary>
        public string MerchantId { get; set; }

        /// <summary>
        /// Identificador do cliente referente aos dados retornados.
        /// </summary>
        public long CustomerId { get; set; }

        /// <summary>
        /// Identificador do pedido para ordenar os dados de acordo com os créditos disponíveis ao cliente.
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// Recupera os extratos de campanhas de fidelidade de um cliente, atraves do token de acesso.
        /// </summary>
        /// <param name="accessToken">Token do cliente.</param>
        public GetLoyaltyCampaignCustomerExtractsRequest(string accessToken) : this()
        {
            AddBearerAuthentication(accessToken);
        }

        /// <summary>
        /// Obtem os dados do extrato de campanhas de fidelidade do cliente.
        /// </summary>
        public GetLoyaltyCampaignCustomerExtractsRequest()
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;
        }
    }
}
