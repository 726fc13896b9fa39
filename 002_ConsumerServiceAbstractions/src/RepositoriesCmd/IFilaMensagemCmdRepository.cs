/*
 * Returns ResumoFila summaries for a tag across the named queues, with maxRetiradas as an integer
 * limit.
 */
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IFilaMensagemCmdRepository : IRepository
    {
        IEnumerable<ResumoFila> SelecionarResumos(string tag, string[] filas, int maxRetiradas);
    }
}
