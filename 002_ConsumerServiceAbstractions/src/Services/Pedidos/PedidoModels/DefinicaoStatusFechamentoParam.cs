/*
 * Holds options for setting an order's closing state, along with value-update and notification
 * flags.
 */
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class DefinicaoStatusFechamentoParam
    {
        public bool AtualizarValores { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        /// <summary>
        /// When unset, this holds FecharEImprimir, the first member of PedidosStatusFechamento with
        /// value 0, so cancelling must be set explicitly.
        /// </summary>
        public PedidosStatusFechamento StatusFechamento { get; set; }
    }
}
