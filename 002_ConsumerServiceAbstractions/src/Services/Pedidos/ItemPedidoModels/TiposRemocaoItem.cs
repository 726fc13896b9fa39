/*
 * Removal kinds: Exclusao is 0, the default, and Alteracao is 1.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public enum TiposRemocaoItem
    {
        Exclusao,
        Alteracao
    }
}
