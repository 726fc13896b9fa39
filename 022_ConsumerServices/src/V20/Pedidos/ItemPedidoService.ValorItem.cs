using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        /// <summary>
        /// Writes the calculated values of one item to its ITENSPEDIDO row and returns its total.
        /// </summary>
        private decimal? AtualizarValorItemInternal(IItemSalvo item)
        {
            var entidade = SelecionarValidacaoInternal(item.Codigo);

            entidade.VALORUNITARIO = item.ValorUnitario;
            entidade.VALORITEM = item.ValorItem;
            entidade.VALORCOMPLEMENTO = item.ValorComplemento;
            entidade.VALORFILHO = item.ValorFilho;
            entidade.VALORTOTAL = item.ValorTotal;

            Options.Unit.PedidoItem.Modify(entidade);

            return item.ValorTotal;
        }
    }
}
