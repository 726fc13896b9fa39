/*
 * Holds a single flag that turns chat on or off.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class ChatConfig
    {
        /// <summary>
        /// CONSUMER
        /// CHAT_ATIVO
        /// </summary>
        public bool Ativo { get; set; }
    }
}
