/*
 * Declares a single lookup that returns a string identifier for an order code.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IMeldaNiaService
    {
        SingleResponse<string> ObterIdentificador(int codPedido);
    }
}
