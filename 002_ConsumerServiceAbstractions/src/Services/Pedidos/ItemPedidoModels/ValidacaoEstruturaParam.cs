/*
 * Holds one flag that tells an item-structure validation whether to check the total; it is false
 * unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ValidacaoEstruturaParam
    {
        public bool ValidarTotal { get; set; }
    }
}
