using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIGNFCE, read and written as a whole.
    /// </summary>
    public interface IConfigNfceRepository : IEntityRepository<CONFIGNFCE>
    {

    }
}
