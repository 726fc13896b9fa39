using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for AGENDADIA keyed by int.
    /// </summary>
    public interface IAgendaDiaRepository : ICrudRepository<AGENDADIA, int>
    {

    }
}
