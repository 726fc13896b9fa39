using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for MELDANIAPEDIDO keyed by long, while lookups take the local int order number.
    /// </summary>
    public interface IMeldaNiaPedidoRepository : ICrudRepository<MELDANIAPEDIDO, long>
    {
        /// <summary>
        /// Lista os códigos dos pedidos pelo número do pedido na PostCS.
        /// </summary>
        /// <param name="codPedido">Número do pedido na PostCS.</param>
        /// <returns>Códigos filtrados.</returns>
        IEnumerable<long> ListarCodigoPorPedido(int codPedido);

        /// <summary>
        /// Localizar o pedido por código
        /// </summary>
        MELDANIAPEDIDO SelecionarPedido(int codPedido);
    }
}
