namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Pix charge data; the image and the payload are both carried as base64 text.
    /// </summary>
    public class PaymentPix
    {
        /// <summary>
        /// Id do PIX gerado
        /// </summary>
        public string PixId { get; set; }
        /// <summary>
        /// Id da transação do PIX
        /// </summary>
        public string PixTransactionId { get; set; }
        public string PixImageInBase64 { get; set; }
        public string PixPayloadInBase64 { get; set; }

        /// <summary>
        /// Informações para pagamento recorrente
        /// </summary>
        public PaymentPixRecurrence Recurrence { get; set; }
    }
}
