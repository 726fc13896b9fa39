/*
 * Holds one withdrawal ledger entry as returned data: its type, a credit flag, an amount in whole
 * cents, a description, a reference and creation details.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class WithdrawalLedgerEntryResponse
    {
        public int Id { get; set; }
        public string EntryType { get; set; }
        public bool IsCredit { get; set; }
        public int AmountCents { get; set; }
        public string Description { get; set; }
        public string ReferenceId { get; set; }
        public DateTime CreatedAt { get; set; }
        public string CreatedBy { get; set; }
    }
}
