/*
 * A Response with a merchant id, a provider and four int cent totals: gross received, service
 * fees, withdrawn and available. No member here checks how these totals relate to each other.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class WithdrawalBalanceResponse : Response
    {
        public string MerchantId { get; set; }
        public string Provider { get; set; }
        public int GrossReceivedCents { get; set; }
        public int TotalServiceFeesCents { get; set; }
        public int WithdrawnAmountCents { get; set; }
        public int AvailableAmountCents { get; set; }
    }
}
