/*
 * Builds the JSON POST request that creates a payment. The constructor fixes the method id,
 * reference id, amount and both token headers. Every other field is filled in by the caller
 * afterwards: card, customer, due date, URLs and the Pix recurrence.
 */
using System;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreatePaymentRequest : Request
    {
        public int PaymentMethodId { get; set; }
        public string PaymentMethodResource { get; set; }
        public string ReferenceId { get; set; }
        public string Description { get; set; }
        public bool Recurrent { get; set; }
        public int Installments { get; set; }
        public decimal Amount { get; set; }
        public PaymentCard Card { get; set; }
        public PaymentExternalAuthentication ExternalAuthentication { get; set; }
        public DateTime? DueDate { get; set; }
        public string NotificationUrl { get; set; }
        public string ReturnUrl { get; set; }
        public Customer Customer { get; set; }
        public PixRecurrence Recurrence { get; set; }

        public CreatePaymentRequest(int paymentMethodId, string referenceId, decimal amount, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            PaymentMethodId = paymentMethodId;
            ReferenceId = referenceId;
            Amount = amount;
            // Defaults to a single installment, so a caller that never sets Installments does not
            // leave it at 0.
            Installments = 1;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }

    /// <summary>
    /// Schedule of a recurring Pix payment, attached through the Recurrence property. Both dates
    /// are nullable, so either bound can be left unset.
    /// </summary>
    public class PixRecurrence
    {
        public string Frequency { get; set; }
        public DateTime? RecurrenceBeginning { get; set; }
        public DateTime? EndDate { get; set; }
        public string ReceiverRecurrenceId { get; set; }
    }
}
