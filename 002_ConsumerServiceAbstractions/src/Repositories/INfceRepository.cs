using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for NFCE keyed by long; one order can have several NFCE records, so lookups
    /// return a collection.
    /// </summary>
    public interface INfceRepository : ICrudRepository<NFCE, long>
    {
        /// <summary>
        /// Listar nota fiscais por pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        IEnumerable<NFCE> ListarPedido(int codPedido);
    }
}
