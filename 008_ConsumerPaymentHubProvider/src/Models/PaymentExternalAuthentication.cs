using System;

namespace Consumer.PaymentHub.Provider.Models
{
    /// <summary>
    /// 3-D Secure authentication data supplied with a card payment.
    /// </summary>
    public class PaymentExternalAuthentication
    {
        public string Cavv { get; set; }

        /// <summary>
        /// Transaction ID: identificador do pagamento
        /// </summary>
        public string Xid { get; set; }

        /// <summary>
        /// Eletronic commerce indicator
        /// </summary>
        public int Eci { get; set; }

        /// <summary>
        /// Versão do 3DSecure
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Carteira onde o pagamento será realizado
        /// </summary>
        public Guid ReferenceId { get; set; }
    }
}
