using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for ITEMPEDIDOFICHA keyed by int, linking an order item to the detail products it
    /// draws from.
    /// </summary>
    public interface IItemPedidoFichaRepository : ICrudRepository<ITEMPEDIDOFICHA, int>
    {
        /// <summary>
        /// Localiza o controle de estoque do item
        /// </summary>
        /// <param name="codItemPedido">código do item</param>
        /// <param name="codProdutoDetalhe">código do detalhe filho</param>
        ITEMPEDIDOFICHA SelecionarItemProduto(int codItemPedido, int codProdutoDetalhe);

        /// <summary>
        /// Lista as informações por item de abastecimento
        /// </summary>
        /// <param name="codItemPedido">código do item</param>
        IEnumerable<ITEMPEDIDOFICHA> ListarItem(int codItemPedido);
    }
}
