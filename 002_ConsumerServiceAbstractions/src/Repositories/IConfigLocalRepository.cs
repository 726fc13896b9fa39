using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIGLOCAL keyed by string.
    /// </summary>
    public interface IConfigLocalRepository : ICrudRepository<CONFIGLOCAL, string>
    {

    }
}
