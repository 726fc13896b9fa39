/*
 * Shared value fields; ValorTotal is non-nullable here, while PedidoItemVisaoModel hides it with a
 * nullable property.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemBase
    {
        public PedidoOrigens? OrigemEnum { get; set; }
        public PedidoItemTipos TipoItem { get; set; }
        public decimal? ValorItem { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal? ValorUnitario { get; set; }
    }
}
