using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// Echoes the filters of the request with the resulting extracts.
    /// </summary>
    public class LoyaltyCampaignCustomerExtractsResponse : Response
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
        /// O extrato de campanhas de fidelização do cliente contendo os pontos que ele poderá utilizar ou créditos que acumulou.
        /// </summary>
        public IEnumerable<LoyaltyCampaignExtractResponse> Extracts { get; set; }
    }
}
