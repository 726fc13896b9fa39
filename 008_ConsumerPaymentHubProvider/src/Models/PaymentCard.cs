namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// Card data exchanged with the service, covering both a card sent for payment and one returned
    /// by the provider.
    /// </summary>
    public class PaymentCard
    {
        /// <summary>
        /// Id do cartão (chave primária interna)
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Id externo do cartão
        /// </summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// Bandeira do cartão (VISA, MASTERCARD, AMEX, etc.)
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// Número do cartão (criptografado)
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Nome do titular
        /// </summary>
        public string Holder { get; set; }

        /// <summary>
        /// Validade do cartão (MM/yy)
        /// </summary>
        public string Expiration { get; set; }

        /// <summary>
        /// Código de segurança obtido no lado cliente (ex: via PagSeguro)
        /// </summary>
        public string SecurityCode { get; set; }

        /// <summary>
        /// Token de pagamento gerado no lado cliente (ex: via PagSeguro)
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Se o cartão deve ser salvo para uso futuro
        /// </summary>
        public bool Save { get; set; }
    }
}
