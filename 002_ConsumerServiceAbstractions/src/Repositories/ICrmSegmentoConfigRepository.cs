/*
 * Rows are keyed by int but listed here by a short segment code, so one segment yields a sequence
 * of config rows.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CRMSEGMENTOCONFIG keyed by int.
    /// </summary>
    public interface ICrmSegmentoConfigRepository : ICrudRepository<CRMSEGMENTOCONFIG, int>
    {
        IEnumerable<CRMSEGMENTOCONFIG> SelecionarPorSegmento(short codSegmento);
    }
}
