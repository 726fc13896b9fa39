using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for ENDERECO keyed by int.
    /// </summary>
    public interface IEnderecoRepository : ICrudRepository<ENDERECO, int>
    {
        List<ENDERECO> Listar(int codContato);
    }
}
