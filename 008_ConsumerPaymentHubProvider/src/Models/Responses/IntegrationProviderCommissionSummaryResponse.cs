/*
 * A Response with commission, fee and net totals in integer cents and a count, plus a
 * PagedResponse page of individual commission entries.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class IntegrationProviderCommissionSummaryResponse : Response
    {
        public int TotalCommissionAmountCents { get; set; }
        public int TotalGatewayFeesCents { get; set; }
        public int TotalNetAmountCents { get; set; }
        public int CommissionCount { get; set; }
        public PagedResponse<IntegrationProviderCommissionResponse> Commissions { get; set; }
    }
}
