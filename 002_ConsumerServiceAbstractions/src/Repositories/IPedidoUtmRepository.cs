using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for PEDIDOUTM keyed by int.
    /// </summary>
    public interface IPedidoUtmRepository : ICrudRepository<PEDIDOUTM, int>
    {

    }
}
