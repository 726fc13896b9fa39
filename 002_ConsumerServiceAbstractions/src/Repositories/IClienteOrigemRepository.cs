using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CLIENTEORIGEM keyed by int.
    /// </summary>
    public interface IClienteOrigemRepository : ICrudRepository<CLIENTEORIGEM, int>
    {

    }
}
