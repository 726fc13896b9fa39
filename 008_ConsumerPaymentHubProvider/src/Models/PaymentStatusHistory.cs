/*
 * Records one status change: the status text, notes, an optional status time and a creation time.
 */
using System;

namespace Consumer.PaymentHub.Provider.Models
{
    public class PaymentStatusHistory
    {
        public string Status { get; set; }
        public string Notes { get; set; }
        public DateTime? StatusAt { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
