/*
 * Holds one nullable order number, so an absent number reads as null.
 */
namespace Consumer.ServiceAbstractions.Repositories.PedidoModels
{
    public class InfoPedidoNumero
    {
        public int? Numero { get; set; }
    }
}
