using System;

namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// The full record of a payment, holding whichever of card, bank slip or Pix data applies.
    /// </summary>
    public class PaymentDetails
    {
        public string TransactionId { get; set; }
        public string Code { get; set; }
        public string ReferenceId { get; set; }
        public string CustomerId { get; set; }
        public string Description { get; set; }
        public string PaymentReference { get; set; }
        public string AuthorizationCode { get; set; }

        /// <summary>
        /// Comprovante do pagamento
        /// </summary>
        public string ProofOfSale { get; set; }
        /// <summary>
        /// The number of installments the payment is split into.
        /// </summary>
        public int Installments { get; set; }

        /// <summary>
        /// Valor em reais (ex: 100.00)
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Taxa em reais (ex: 5.50)
        /// </summary>
        public decimal Fee { get; set; }
        public string Status { get; set; }
        public PaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// Informações do cartão utilizado (retornado pelo provider)
        /// </summary>
        public PaymentCard Card { get; set; }

        /// <summary>
        /// Informações do boleto utilizado (retornado pelo provider)
        /// </summary>
        public PaymentBankSlip BankSlip { get; set; }

        public PaymentPix Pix { get; set; }
        public string ReturnCode { get; set; }
        public string ReturnMessage { get; set; }
        public string IpAddress { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a missing value reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
