using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIG, read and written as a whole.
    /// </summary>
    public interface IConfigRepository : IEntityRepository<CONFIG>
    {

    }
}
