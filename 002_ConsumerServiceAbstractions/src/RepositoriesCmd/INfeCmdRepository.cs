/*
 * Removes consolidation for emissions after a date. The result may be null.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface INfeCmdRepository
    {
        int? RemoverConsolidacao(DateTime emissaoApos);
    }
}
