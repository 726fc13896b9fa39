using Consumer.Common.Misc.Sequences;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    /// <summary>
    /// An item as shown on screen with its complements.
    /// </summary>
    public class PedidoItemVisaoGrupo : IItemComplemento<PedidoItemVisaoModel>
    {
        public PedidoItemVisaoModel Item { get; set; }
        public SequenceList32<PedidoItemVisaoModel> Complementos { get; set; }
    }
}
