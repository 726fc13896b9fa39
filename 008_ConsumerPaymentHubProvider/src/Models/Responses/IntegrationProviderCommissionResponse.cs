/*
 * A commission entry with three int ids, an amount in cents and a creation time; it does not
 * derive from Response.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class IntegrationProviderCommissionResponse
    {
        public int Id { get; set; }
        public int PaymentId { get; set; }
        public int UserId { get; set; }
        public int CommissionAmountCents { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
