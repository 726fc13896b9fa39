using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for NFE keyed by long; one order can have several NFE records, so lookups return
    /// a collection.
    /// </summary>
    public interface INfeRepository : ICrudRepository<NFE, long>
    {
        /// <summary>
        /// Listar nota fiscais por pedido
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        IEnumerable<NFE> ListarPedido(int codPedido);
    }
}
