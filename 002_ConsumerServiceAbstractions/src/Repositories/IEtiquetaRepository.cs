/*
 * Adds an ordering query by type string that returns a short, plus the codes-in, codes-out pending
 * query also declared by the combo and wizard repositories.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for ETIQUETAS keyed by int.
    /// </summary>
    public interface IEtiquetaRepository : ICrudRepository<ETIQUETAS, int>
    {
        short ObterUltimaOrdem(string tipo);
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
