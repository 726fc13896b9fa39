/*
 * Holds the data of one payment notification as plain settable properties with no logic. The first
 * group describes the payment itself, including amount, fee and installment count. The second
 * group carries an event type and the fields of a recurrence.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models.Notifications
{
    public class PaymentNotification
    {
        public int PaymentId { get; set; }
        public string Code { get; set; }
        public string ReferenceId { get; set; }
        public string TransactionId { get; set; }
        public string Status { get; set; }
        public decimal Amount { get; set; }
        public decimal Fee { get; set; }
        public int Installments { get; set; }

        public string EventType { get; set; }
        public string RecurrenceExternalId { get; set; }
        public string RecurrenceContractNumber { get; set; }
        public string RecurrenceAuthorizationStatus { get; set; }
        public string RecurrencePaymentId { get; set; }
        /// <summary>
        /// Nullable, like the recurrence amount below, so a notification without recurrence data
        /// can leave it unset instead of holding a default.
        /// </summary>
        public DateTime? RecurrenceScheduledPaymentAt { get; set; }
        public string RecurrencePaymentEndToEndId { get; set; }
        public string RecurrenceReason { get; set; }
        public decimal? RecurrencePaymentAmount { get; set; }
        public string RecurrenceCancellationId { get; set; }
        public string RecurrenceCancellationReason { get; set; }
    }
}
