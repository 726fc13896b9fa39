/*
 * Holds only a description string, with no codes or amounts.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class PedidoItemDevolucao
    {
        public string Descricao { get; set; }
    }
}
