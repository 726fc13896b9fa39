namespace ComandaApp.Domain.Models.Responses
{
    /// <summary>
    /// Breakdown of a bill calculation; ServiceTaxPercentage and ItemsTotal may be null when not
    /// computed, while fee, delivery and discount amounts default to zero.
    /// </summary>
    public class OrderCalculationResponseDto
    {
        /// <summary>
        /// Percentual da taxa de serviço aplicada na conta (ex: 10 para 10%)
        /// </summary>
        public decimal? ServiceTaxPercentage { get; set; }

        /// <summary>
        /// Valor total da taxa de serviço calculada
        /// </summary>
        public decimal ServiceFeeTotal { get; set; }

        /// <summary>
        /// Valor da taxa de entrega (quando aplicável)
        /// </summary>
        public decimal DeliveryAmount { get; set; }

        /// <summary>
        /// Valor total dos descontos aplicados
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// Valor total dos itens sem taxas ou descontos
        /// </summary>
        public decimal? ItemsTotal { get; set; }

        /// <summary>
        /// Percentual de desconto aplicado (quando for DiscountCalculationType.Percentage)
        /// </summary>
        public decimal? DiscountPercentage { get; set; }
    }
}
