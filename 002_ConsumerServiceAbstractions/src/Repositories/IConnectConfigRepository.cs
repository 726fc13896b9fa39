using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONNECTCONFIG, read and written as a whole.
    /// </summary>
    public interface IConnectConfigRepository : IEntityRepository<CONNECTCONFIG>
    {
        int Atualizar(CONNECTCONFIG entity);
        string SelecionarId();
    }
}
