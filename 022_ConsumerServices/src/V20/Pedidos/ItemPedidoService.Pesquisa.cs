/*
 * Builds a value-only structure for one order item through the shared generic builder, using the
 * item-value mapper.
 */
using Consumer.Services.V20.Pedidos.Mappers;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService
    {
        #region Métodos, Funções e Rotinas

        private ItemPedidoEstrutura SelecionarItemPedidoEstruturaInternal(int codPedidoItem)
        {
            // With QuantidadeFilhoDependePai false, CriarItemGrupoTInternal keeps every mapped
            // quantity exactly as stored.
            var param = new CriacaoItemGrupoParam<ItemValorModel>()
            {
                QuantidadeFilhoDependePai = false,

                MapperCallback = MapperItem.MapItemValorModel
            };

            return CriarEstruturaTInternal<ItemPedidoEstrutura, ItemPedidoGrupo, ItemValorModel>(codPedidoItem, param);
        }

        #endregion

    }
}
