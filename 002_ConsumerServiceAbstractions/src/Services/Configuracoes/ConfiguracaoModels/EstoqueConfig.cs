/*
 * Holds the stock rules. Inputs and products each have their own flag for allowing stock below
 * zero, and a third flag controls whether reaching minimum stock sends a notification.
 */
namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    public class EstoqueConfig
    {
        /// <summary>
        /// CONSUMER/EST_NEGATIVO_INSUMOS
        /// </summary>
        public bool PermiteEstoqueNegativoInsumos { get; set; }

        /// <summary>
        /// CONSUMER/EST_NEGATIVO
        /// </summary>
        public bool PermiteEstoqueNegativoProdutos { get; set; }

        /// <summary>
        /// CONSUMER/NOTIFICAR_EST_MINIMO
        /// </summary>
        public bool NotificaEstoqueMinimo { get; set; }
    }
}
