/*
 * Declares a parameterless source of order origins, returned either as full models or as
 * int/string pairs.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoOrigemModels;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
    public interface IPedidoOrigemService
    {
        ListResponse<PedidoOrigemModel> Listar();
        /// <summary>
        /// The int/string pairs suit code-to-label lists such as selectors.
        /// </summary>
        ListResponse<KeyValuePair<int, string>> ListarChaveValor();
    }
}
