using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for SITUACAOBACKUP keyed by int.
    /// </summary>
    public interface ISituacaoBackupRepository : ICrudRepository<SITUACAOBACKUP, int>
    {

    }
}
