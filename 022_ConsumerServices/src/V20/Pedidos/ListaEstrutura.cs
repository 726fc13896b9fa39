/*
 * Gives SequenceList32 of ItemEstruturaModel its own type name, adding no members.
 */
using Consumer.Common.Misc.Sequences;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.Services.V20.Pedidos
{
    public class ListaEstrutura : SequenceList32<ItemEstruturaModel>
    {
    }
}
