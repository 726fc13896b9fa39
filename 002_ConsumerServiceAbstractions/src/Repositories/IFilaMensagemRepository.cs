using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for FILAMENSAGEM keyed by string.
    /// </summary>
    public interface IFilaMensagemRepository : ICrudRepository<FILAMENSAGEM, string>
    {

    }
}
