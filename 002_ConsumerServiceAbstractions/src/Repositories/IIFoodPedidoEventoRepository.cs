using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for IFOODPEDIDOEVENTO keyed by string; events are grouped under an order
    /// reference string.
    /// </summary>
    public interface IIFoodPedidoEventoRepository : ICrudRepository<IFOODPEDIDOEVENTO, string>
    {
        /// <summary>
        /// Lista os eventos de um pedido.
        /// </summary>
        /// <param name="referencia">Código do pedido.</param>
        /// <returns>Coleção com os dados do pedido.</returns>
        IEnumerable<IFOODPEDIDOEVENTO> Listar(string referencia);
    }
}
