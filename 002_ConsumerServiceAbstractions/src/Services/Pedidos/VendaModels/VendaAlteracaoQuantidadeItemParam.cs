/*
 * Input for changing a sale item's quantity: the new decimal quantity, the PedidoOrigens origin,
 * the admin user code, and flags for notification and payment transfer.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class VendaAlteracaoQuantidadeItemParam
    {
        public int CodigoUsuarioAdmin { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public decimal NovaQuantidade { get; set; }
        public PedidoOrigens Origem { get; set; }
        public bool TransferirPagamento { get; set; }
    }
}
