using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using CALVONO.Common;
using System;

namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// CRM messaging settings. The limits start at their defaults, 200 messages a day and 3 minutes
    /// between sends.
    /// </summary>
    public class CrmConfig
    {

        /// <summary>
        /// These are const, so their values are built into any code that uses them.
        /// </summary>
        public const int LimiteDiarioMensagensDefault = 200;

        public const int IntervaloEntreEnviosEmMinutosDefault = 3;

        public const CrmWhatsAppTipoIntegracao WhatsAppTipoIntegracaoDefault = CrmWhatsAppTipoIntegracao.Nenhuma;

        /// <summary>
        /// CONSUMER/ULTIMO_CLIENTE_PROC
        /// Ultimo cliente processado, quando carregar a opção de importar, vai começar do cliente seguinte a este
        /// </summary>
        public int? UltimoClienteProcessado { get; set; }

        /// <summary>
        /// CONSUMER, DIAS_CALC_DATA_AVAL, QTD_DIAS
        /// Quantidade de dias que serão calculados para avaliação e envio da pesquisa de satisfação
        /// </summary>
        public int? DiasCalculo { get; set; }

        /// <summary>
        /// CONSUMER, DATA_HORA_CALC_AVALIACOES, DATA_HORA
        /// </summary>
        public DateTime UltimaVerificacaoAvaliacaoEm { get; set; }

        /// <summary>
        /// CONSUMER, DATA_HORA_CALC_RECUPERACOES, DATA_HORA
        /// </summary>
        public DateTime UltimaVerificacaoRecuperacaoEm { get; set; }

        /// <summary>
        /// CONSUMER/CRM_WHATSAPP_TIPO_INTEGRACAO.
        /// </summary>
        public CrmWhatsAppTipoIntegracao WhatsAppTipoIntegracao { get; set; }

        /// <summary>
        /// Api maps to MetaAPI and QrCode to WAQRCode. NaoDefinido and any other value give null,
        /// meaning no channel.
        /// </summary>
        public CanaisEnvio? CanalEnvio => this.WhatsAppTipoIntegracao switch
        {
            CrmWhatsAppTipoIntegracao.MetaAPI => CanaisEnvio.MetaAPI,
            CrmWhatsAppTipoIntegracao.QRCode => CanaisEnvio.WAQRCode,
            _ => null
        };

        /// <summary>
        /// Consumer/CRM_LIMITE_DIARIO_MSG
        /// </summary>
        public int LimiteDiarioMensagens { get; set; } = LimiteDiarioMensagensDefault;

        /// <summary>
        /// Consumer/CRM_INTERVALO_ENVIO_MIN
        /// </summary>
        public int IntervaloEntreEnviosEmMinutos { get; set; } = IntervaloEntreEnviosEmMinutosDefault;
    }
}
