using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for NFXML keyed by long.
    /// </summary>
    public interface INFXmlRepository : ICrudRepository<NFXML, long>
    {

    }
}
