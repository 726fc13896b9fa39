/*
 * Withdrawal (transfer request) returned by the PaymentHub, with its provider, method type and
 * status.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class WithdrawalResponse : Response
    {
        public int Id { get; set; }
        public string Provider { get; set; }
        public string TransferRequestId { get; set; }
        public string PaymentMethodType { get; set; }
        /// <summary>
        /// Whole cents, not a decimal amount: 1250 stands for 12.50.
        /// </summary>
        public int AmountCents { get; set; }
        public string Status { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
