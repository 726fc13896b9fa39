/*
 * Holds the state of one PIX transaction for an order: the amount, the integration as a
 * TiposIntegracaoPix value, payment and transaction ids, status, and the QR image as Base64 text.
 * It also has authorization and reference codes, method and provider names, user and error
 * messages, and the end-to-end id.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels
{
    public class TransacaoPagamentoPix
    {
        public int CodigoPedido { get; set; }
        public decimal ValorPix { get; set; }
        public TiposIntegracaoPix IntegracaoId { get; set; }
        public string PagamentoId { get; set; }
        public string Status { get; set; }
        public string PixTransactionId { get; set; }
        public string PixImageInBase64 { get; set; }
        public string AuthorizationCode { get; set; }
        public string ReferenceId { get; set; }
        public string PaymentMethodName { get; set; }
        public string Provedor { get; set; }
        public string MessageUser { get; set; }
        public string ErrorMessage { get; set; }
        public string EndToEndId { get; set; }
    }
}
