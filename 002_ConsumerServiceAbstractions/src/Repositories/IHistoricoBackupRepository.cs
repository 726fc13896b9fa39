using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for HISTORICOBACKUP records keyed by int, with a lookup for the most recent
    /// entry.
    /// </summary>
    public interface IHistoricoBackupRepository : ICrudRepository<HISTORICOBACKUP, int>
    {
        /// <summary>
        /// Retorna com o ultimo item de historico
        /// </summary>
        HISTORICOBACKUP SelecionarUltimo();
    }
}
