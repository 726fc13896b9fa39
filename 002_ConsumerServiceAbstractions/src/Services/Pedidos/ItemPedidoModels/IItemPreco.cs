/*
 * Adds a cost price and a nullable unit value on top of IItemQuantidade.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemPreco : IItemQuantidade
    {
        decimal PrecoCusto { get; set; }

        decimal? ValorUnitario { get; set; }
    }
}
