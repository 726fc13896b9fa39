using System.ComponentModel;

namespace Consumer.Services.SmartDeliveryV2
{
    /// <summary>
    /// Opções do provider de rotas do SmartDelivery.
    /// </summary>
    public static class SdRotaProviderOptions
    {
        /// <summary>
        /// Constants, not an enum: the stored value is this string itself. Description gives the
        /// display text, and Google notes it uses the Maps key.
        /// </summary>
        [Description("Cálculo local (sem custos)")]
        public const string Local = "Local";

        [Description("Google Directions (usa a chave do Google Maps)")]
        public const string Google = "Google";
    }
}
