/*
 * Options for copying an item into another order: destination order, user and optional
 * collaborator, an optional new quantity, origin, message and notification flags, and whether to
 * recalculate the order.
 */
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class CopiarItemParam
    {
        public int? CodigoColaborador { get; set; }
        public int CodigoPedidoDestino { get; set; }
        public int CodigoUsuario { get; set; }
        public bool InserirMensagem { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public int? NovaQuantidade { get; set; }
        public PedidoOrigens? Origem { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        public bool RecalcularPedido { get; set; }
        /// <summary>
        /// Starts as a new ValorEstruturaParam, so callers can set its members without a null
        /// check.
        /// </summary>
        public ValorEstruturaParam Valor { get; set; } = new ValorEstruturaParam();
    }
}
