using DeliveryIntegration.Domain.Enumerators;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// Pagamento de um pedido do iFood: código da forma, valor, troco para e se já foi pago online.
    /// </summary>
    public class Payment
    {
        public string code { get; set; }
        public string issuer { get; set; }
        public bool prepaid { get; set; }
        public decimal value { get; set; }
        public decimal changeFor { get; set; }
    }

    /// <summary>
    /// Forma de pagamento e bandeira locais correspondentes a um pagamento do iFood.
    /// </summary>
    public class PaymentTo
    {
        public string FormaPagamento { get; set; }
        public string Bandeira { get; set; }
    }

    public static class PaymentHelper
    {
        /// <summary>Forma e bandeira locais de um pagamento do iFood (null sem pagamento).</summary>
        public static PaymentTo GetPara(Payment payment)
        {
            if (payment == null)
                return null;

            return new PaymentTo()
            {
                FormaPagamento = PaymentUtils.GetPaymentMethodName(payment.code, payment.prepaid, (int)OrderOriginProvider.iFood),
                Bandeira = PaymentUtils.GetPaymentBrandName(payment.issuer),
            };
        }
    }
}
