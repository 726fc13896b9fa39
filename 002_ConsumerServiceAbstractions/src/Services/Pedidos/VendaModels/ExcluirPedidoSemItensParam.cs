/*
 * Holds options for deleting an order with no items: the user code, payment deletion options (null
 * unless set) and a notification flag.
 */
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ExcluirPedidoSemItensParam
    {
        public int CodigoUsuario { get; set; }
        public ExclusaoPagamentoParam ExcluirPagamentoParam { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
    }
}
