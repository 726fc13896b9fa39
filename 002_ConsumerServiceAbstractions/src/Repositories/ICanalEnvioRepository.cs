using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CANALENVIO keyed by short.
    /// </summary>
    public interface ICanalEnvioRepository : ICrudRepository<CANALENVIO, short>
    {

    }
}
