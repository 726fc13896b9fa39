/*
 * Direction of a ledger adjustment, with Credit at 0 and Debit at 1.
 */
namespace Consumer.PaymentHub.Provider.Models
{
    public enum LedgerAdjustmentType
    {
        Credit,
        Debit
    }
}
