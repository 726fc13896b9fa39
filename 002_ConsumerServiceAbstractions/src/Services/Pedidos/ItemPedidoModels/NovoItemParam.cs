/*
 * Options for adding an item: price and value flags (AtribuiPreco, AtribuiPrecoTamanho,
 * AtualizarValores, CalculaValorItem), user and optional collaborator, message and notification
 * flags, a table-join flag, and the item and operation origins.
 */
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class NovoItemParam
    {
        public bool AtribuiPreco { get; set; }
        public bool AtribuiPrecoTamanho { get; set; }
        public bool AtualizarValores { get; set; }
        public bool CalculaValorItem { get; set; }
        public int? CodigoColaborador { get; set; }
        public int CodigoUsuario { get; set; }
        public bool InserirMensagem { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public bool JuncaoMesa { get; set; }
        public PedidoOrigens? Origem { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        /// <summary>
        /// Starts non-null, as in CopiarItemParam, so callers can fill it directly.
        /// </summary>
        public ValorEstruturaParam Valor { get; set; } = new ValorEstruturaParam();
    }
}
