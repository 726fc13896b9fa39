using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for AGENDA keyed by short.
    /// </summary>
    public interface IAgendaRepository : ICrudRepository<AGENDA, short>
    {

    }
}
