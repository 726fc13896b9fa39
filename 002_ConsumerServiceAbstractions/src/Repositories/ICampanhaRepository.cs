using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CAMPANHA keyed by int.
    /// </summary>
    public interface ICampanhaRepository : ICrudRepository<CAMPANHA, int>
    {
        System.Collections.Generic.IEnumerable<int> ListarCodigo(bool apenasAtivos);
    }
}
