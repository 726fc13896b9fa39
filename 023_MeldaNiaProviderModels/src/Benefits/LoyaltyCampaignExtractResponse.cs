namespace MeldaNia.Provider.Models.Benefits
{
    /// <summary>
    /// The balance of one customer in one loyalty campaign.
    /// </summary>
    public class LoyaltyCampaignExtractResponse
    {
        /// <summary>
        /// Identificador exclusivo da campanha de fidelidade.
        /// </summary>
        public long CampaignId { get; set; }
        /// <summary>
        /// Nome da campanha de fidelidade.
        /// </summary>
        public string CampaignName { get; set; }
        /// <summary>
        /// Tipo da campanha de fidelidade.
        /// </summary>
        public string CampaignType { get; set; }
        /// <summary>
        /// Créditos ou pontos recebidos do cliente baseado na campanha de fidelidade.
        /// </summary>
        public decimal CreditEarned { get; set; }
        /// <summary>
        /// Créditos ou pontos disponíveis para o cliente utilizar em seu próximo pedido, de acordo com a campanha de fidelidade.
        /// </summary>
        public decimal CurrentBalance { get; set; }
    }
}
