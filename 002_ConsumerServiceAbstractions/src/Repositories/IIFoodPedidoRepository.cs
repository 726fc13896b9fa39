using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for IFOODPEDIDO keyed by string; maps local integer order numbers to the string
    /// order codes.
    /// </summary>
    public interface IIFoodPedidoRepository : ICrudRepository<IFOODPEDIDO, string>
    {
        /// <summary>
        /// Lista os códigos dos pedidos pelo número do pedido na PostCS.
        /// </summary>
        /// <param name="codPedido">Número do pedido na PostCS.</param>
        /// <returns>Códigos filtrados.</returns>
        IEnumerable<string> ListarCodigoPorPedido(int codPedido);
    }
}
