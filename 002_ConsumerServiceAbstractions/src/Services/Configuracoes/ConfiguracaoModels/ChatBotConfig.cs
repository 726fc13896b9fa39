using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// A null Funcionalidade means no chatbot feature is chosen.
    /// </summary>
    public class ChatBotConfig
    {
        public ChatBots.FuncionalidadesChatBot? Funcionalidade { get; set; }

        /// <summary>
        /// CONSUMER
        /// TranscricaoAudio
        /// </summary>
        public bool TranscreverAudio { get; set; }

        /// <summary>
        /// CONSUMER
        /// ModeloTranscricaoAudio
        /// </summary>
        public string ModeloTranscricaoAudio { get; set; }

        /// <summary>
        /// CONSUMER
        /// RuntimeLibraryAudio
        /// </summary>
        public string RuntimeLibraryAudio { get; set; }

        /// <summary>
        /// CONSUMER
        /// CHATGPT_ATIVO
        /// </summary>
        public bool ChatGptAtivo { get; set; }

        /// <summary>
        /// CONSUMER
        /// CHATGPT_TOKEN
        /// </summary>
        public string ChatGptToken { get; set; }
        /// <summary>
        /// Model name used together with ChatGptToken when ChatGptAtivo is set.
        /// </summary>
        public string ChatGptModelo { get; set; }

        /// <summary>
        /// CONSUMER
        /// TEMPLATE_PRODUTO
        /// </summary>
        public string ProductTemplate { get; set; }


        /// <summary>
        /// CONSUMER
        /// CHATBOT_CONECTOU_WHATSWEB
        /// Identifica se o ChatBot já conectou o WhatsWeb no passado, evitando uma exibição prematura.
        /// Por se tratar da funcionalidade "Leitura QR Code", necessitava aguardar para liberar o acesso ao site "https://web.whatsapp.com/".
        /// </summary>
        public bool ChatBotConectouWhatsWeb { get; set; }

        /// <summary>
        /// CONSUMER
        /// PERMITE_INFO_RESTAURANTE
        /// </summary>
        public bool PermiteEnviarInfoRestaurante { get; set; }

        /// <summary>
        /// CONSUMER
        /// PERMITE_INFO_PRODUTOS
        /// </summary>
        public bool PermiteEnviarInfoProdutos { get; set; }

        /// <summary>
        /// CONSUMER
        /// PERMITE_PROMPT_DEFAULT
        /// </summary>
        public bool PermiteEnviarPromptDefault { get; set; }

        /// <summary>
        /// CONSUMER
        /// OPENAI_FILEID
        /// </summary>
        public string OpenAiFileId { get; set; }

    }
}
