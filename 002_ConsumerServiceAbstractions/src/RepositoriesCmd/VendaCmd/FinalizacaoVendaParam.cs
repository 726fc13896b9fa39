/*
 * Input for finishing a sale: order-finalisation data, a current-account entry (Fiado, fully
 * qualified, may be null), three behaviour flags, and the user, station, origin and operation
 * kind. These are declared here directly rather than inherited from OrigemBaseParam, and there is
 * no RotuloOrigem.
 */
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class FinalizacaoVendaParam
    {
        public int? CodigoUsuario { get; set; }
        public Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels.LancamentoParam Fiado { get; set; }
        public FinalizacaoPedidoParam FinalizacaoPedido { get; set; }
        public bool FinalizarStatusDelivery { get; set; }
        public bool GerarExcecao { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public string NomeEstacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        public TiposOperacao TipoOperacao { get; set; }
    }
}
