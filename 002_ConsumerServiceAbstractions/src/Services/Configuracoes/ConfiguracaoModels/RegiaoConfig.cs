namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Region settings: the cultures the application formats and speaks in.
    /// </summary>
    public class RegiaoConfig
    {
        /// <summary>
        /// consumer/CulturaFormato: culture of numbers and dates (e.g. pt-BR). Empty when not set.
        /// </summary>
        public string Formato { get; set; }

        /// <summary>
        /// consumer/CulturaInterface: culture of the interface texts. Empty when not set.
        /// </summary>
        public string Interface { get; set; }
    }
}
