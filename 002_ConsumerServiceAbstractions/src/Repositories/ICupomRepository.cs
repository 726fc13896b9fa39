using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CUPOM keyed by int.
    /// </summary>
    public interface ICupomRepository : ICrudRepository<CUPOM, int>
    {

    }
}
