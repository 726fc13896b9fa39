/*
 * Listar takes only the group and parameter strings and returns a sequence, while Selecionar also
 * takes a short station code and returns one row.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIGESTACAO keyed by int.
    /// </summary>
    public interface IConfigEstacaoRepository : ICrudRepository<CONFIGESTACAO, int>
    {
        IEnumerable<CONFIGESTACAO> Listar(string grupo, string parametro);
        CONFIGESTACAO Selecionar(short codEstacao, string grupo, string parametro);
    }
}
