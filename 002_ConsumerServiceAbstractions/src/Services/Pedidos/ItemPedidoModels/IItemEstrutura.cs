/*
 * Holds a principal item of type T and its children in a SequenceList32 of that type.
 */
using Consumer.Common.Misc.Sequences;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemEstrutura<T>
    {
        T Principal { get; set; }

        SequenceList32<T> Filhos { get; set; }
    }
}
