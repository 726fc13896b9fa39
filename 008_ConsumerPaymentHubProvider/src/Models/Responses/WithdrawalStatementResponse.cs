/*
 * A Response with the provider plus available and fee totals in integer cents, and a PagedResponse
 * page of WithdrawalLedgerEntryResponse entries.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class WithdrawalStatementResponse : Response
    {
        public string Provider { get; set; }
        public int AvailableAmountCents { get; set; }
        public int TotalServiceFeesCents { get; set; }
        public PagedResponse<WithdrawalLedgerEntryResponse> Entries { get; set; }
    }
}
