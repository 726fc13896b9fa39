using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for DELIVERY keyed by int.
    /// </summary>
    public interface IDeliveryRepository : ICrudRepository<DELIVERY, int>
    {
        DELIVERY Selecionar(int codPedido);
    }
}
