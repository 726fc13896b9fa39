using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for ESTACAO keyed by short.
    /// </summary>
    public interface IEstacaoRepository : ICrudRepository<ESTACAO, short>
    {

    }
}
