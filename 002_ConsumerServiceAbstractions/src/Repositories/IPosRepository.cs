using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for POS terminals keyed by int.
    /// </summary>
    public interface IPosRepository : ICrudRepository<POS, int>
    {
        /// <summary>
        /// Serão listados apenas os terminais que estão vinculados, desconsiderando o TAG
        /// </summary>
        IEnumerable<POS> ListarVinculados();
    }
}
