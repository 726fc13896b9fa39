/*
 * Holds the Pix settings as plain strings: a provider token, the Pix key and the chosen online Pix
 * provider.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class PixConfig
    {
        public string TokenPixIugu { get; set; }

        /// <summary>
        /// PIX
        /// </summary>
        public string ChavePixConsumer { get; set; }

        public string PixOnlineProvedor { get; set; }
    }
}
