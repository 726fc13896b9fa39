/*
 * A Response with a provider name and four cent amounts held as int, so each one caps at
 * 2,147,483,647 cents.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class IntegrationProviderCommissionBalanceResponse : Response
    {
        public string Provider { get; set; }
        public int AvailableAmountCents { get; set; }
        public int TotalGatewayFeesCents { get; set; }
        public int TotalNetEarnedCents { get; set; }
        public int TotalWithdrawnCents { get; set; }
    }
}
