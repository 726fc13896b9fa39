/*
 * Pairs one item of type T with a SequenceList32 of complements of that same type.
 */
using Consumer.Common.Misc.Sequences;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemComplemento<T>
    {
        T Item { get; set; }

        SequenceList32<T> Complementos { get; set; }
    }
}
