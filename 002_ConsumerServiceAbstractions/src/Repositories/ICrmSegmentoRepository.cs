using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CRMSEGMENTO keyed by short.
    /// </summary>
    public interface ICrmSegmentoRepository : ICrudRepository<CRMSEGMENTO, short>
    {

    }
}
