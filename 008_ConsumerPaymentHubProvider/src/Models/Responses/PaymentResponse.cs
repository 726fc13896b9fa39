/*
 * Payment returned by the PaymentHub: its id, the caller's reference id, current status, method
 * name and details.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class PaymentResponse : Response
    {
        public int Id { get; set; }
        public string ReferenceId { get; set; }
        public string Status { get; set; }
        public string PaymentMethodName { get; set; }
        public PaymentDetails Details { get; set; }
        /// <summary>
        /// The earlier status changes of the payment, apart from the current Status.
        /// </summary>
        public List<PaymentStatusHistory> StatusHistory { get; set; }
    }
}
