/*
 * Adds only the pending query: int codes in, an int sequence out, as on the wizard, combo and
 * label repositories.
 */
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for WIZARDOPCOES keyed by int.
    /// </summary>
    public interface IWizardOpcaoRepository : ICrudRepository<WIZARDOPCOES, int>
    {
        IEnumerable<int> SelecionarPendentesSincronizacao(IEnumerable<int> codigos);
    }
}
