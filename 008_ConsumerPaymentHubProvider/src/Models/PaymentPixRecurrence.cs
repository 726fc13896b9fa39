using System;

namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Ties a recurring Pix charge to the calling system and records its scheduling state.
    /// </summary>
    public class PaymentPixRecurrence
    {
        /// <summary>
        /// Id do pagamento recorrente no sistema que está usando a PaymentHub
        /// </summary>
        public string ExternalId { get; set; }
        /// <summary>
        /// Id do pagamento registrado no Pix para exclusão do pagamentpo recorrente
        /// </summary>
        public string ContractNumber { get; set; }
        /// <summary>
        /// Id do pagamento
        /// </summary>
        public string PaymentId { get; set; }
        /// <summary>
        /// Data agendada para o próximo pagamento
        /// </summary>
        public DateTime? ScheduledPaymentAt { get; set; }
        /// <summary>
        /// E2E ID da ultima cobrança realizada
        /// </summary>
        public string PaymentEndToEndId { get; set; }
    }
}
