using Consumer.Common.Misc.Sequences;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    /// <summary>
    /// An order item as shown on screen: the main group and the groups of its optional children.
    /// </summary>
    public class PedidoItemVisaoEstrutura : IItemEstrutura<PedidoItemVisaoGrupo>
    {
        public PedidoItemVisaoGrupo Principal { get; set; }
        public SequenceList32<PedidoItemVisaoGrupo> Filhos { get; set; } = new SequenceList32<PedidoItemVisaoGrupo>();
    }
}
