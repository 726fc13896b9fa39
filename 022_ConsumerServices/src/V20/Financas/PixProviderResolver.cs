using System;

namespace Consumer.Services.V20.Financas
{
    /// <summary>
    /// Chooses the payment-hub provider for online Pix from the Pix settings: the configured
    /// provider (iugu or consumerpay) when its credential is filled, otherwise the one whose
    /// credential is filled (iugu first); empty when neither is.
    /// </summary>
    public static class PixProviderResolver
    {
        public const string Iugu = "iugu";
        public const string ConsumerPay = "consumerpay";

        public static string Resolver(string provedorConfigurado, string tokenIugu, string chavePixConsumer)
        {
            bool temIugu = !string.IsNullOrWhiteSpace(tokenIugu);
            bool temConsumerPay = !string.IsNullOrWhiteSpace(chavePixConsumer);
            var provedor = provedorConfigurado?.Trim();

            if (string.Equals(provedor, Iugu, StringComparison.OrdinalIgnoreCase))
                return temIugu ? Iugu : string.Empty;
            if (string.Equals(provedor, ConsumerPay, StringComparison.OrdinalIgnoreCase))
                return temConsumerPay ? ConsumerPay : string.Empty;

            if (temIugu)
                return Iugu;
            if (temConsumerPay)
                return ConsumerPay;
            return string.Empty;
        }
    }
}
