using System;

namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Dados do boleto devolvidos pelo provider.
    /// </summary>
    public class PaymentBankSlip
    {
        public string BarCode { get; set; }
        public string DigitableLine { get; set; }
        public string Url { get; set; }
        public DateTime? DueDate { get; set; }
    }
}
