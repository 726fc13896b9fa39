/*
 * Holds two flags for selecting an item structure; both are false unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class SelecaoEstruturaParam
    {
        public bool ApenasAtivos { get; set; }
        public bool IgnorarItensServico { get; set; }
    }
}
