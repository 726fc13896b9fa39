using CALVONO.Common;
using DeliveryIntegration.Domain.Enumerators;

namespace Consumer.Services
{
    /// <summary>
    /// Nomes de forma de pagamento e de bandeira das plataformas, como o Consumer os mostra e
    /// procura nos cadastros (FORMASPAGAMENTO.DESCRICAO, OPERADORACARTAO.NOME).
    /// </summary>
    public static class PaymentUtils
    {
        /// <summary>
        /// Nome da forma de pagamento; pagamentos já pagos na plataforma levam "Pago Online" e o
        /// nome da plataforma (provider = OrderOriginProvider).
        /// </summary>
        public static string GetPaymentMethodName(string description, bool prepaid, int provider)
        {
            var nome = Helper.ToUpperAllFirstChar((description ?? "").Trim());
            if (!prepaid)
                return nome;

            var pagoOnline = "Pago Online " + (OrderOriginProvider)provider;
            return string.IsNullOrEmpty(nome) ? pagoOnline : pagoOnline + " - " + nome;
        }

        /// <summary>Nome da bandeira do cartão ("" quando não há bandeira).</summary>
        public static string GetPaymentBrandName(string brand)
        {
            return Helper.ToUpperAllFirstChar((brand ?? "").Trim());
        }
    }
}
