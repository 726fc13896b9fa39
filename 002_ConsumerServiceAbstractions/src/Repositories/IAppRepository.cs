using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for APPS keyed by string.
    /// </summary>
    public interface IAppRepository : ICrudRepository<APPS, string>
    {

    }
}
