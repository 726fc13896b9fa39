/*
 * Marks a saved item: IItemValor plus its int code and a nullable printed flag.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public interface IItemSalvo : IItemValor
    {
        int Codigo { get; set; }

        bool? ImpressaoRealizada { get; set; }
    }
}
