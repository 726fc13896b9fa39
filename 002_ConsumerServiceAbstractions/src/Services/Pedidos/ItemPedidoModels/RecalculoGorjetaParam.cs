/*
 * Carries one user code for a tip recalculation; when unset, it reads as 0.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class RecalculoGorjetaParam
    {
        public int CodigoUsuario { get; set; }
    }
}
