/*
 * Declares one parameterless method that returns delivery types as int/string pairs.
 */
using Consumer.CommonObjects.Responses;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface ITipoEntregaService
    {
        ListResponse<KeyValuePair<int, string>> ListarChaveValor();
    }
}
