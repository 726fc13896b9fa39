/*
 * Reads message-queue summaries. FilaMensagemQuery builds a select from the tag, the queue names
 * and maxRetiradas, and FilaMensagemMap.MapToResumoFila turns each row into a ResumoFila.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.RepositoriesCmd.FilaMensagemCmd;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using CALVONO.Common.Data.Command;
using System.Collections.Generic;
using System.Data;
using Consumer.Abstractions.Data.Sql;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.Services.Infra.RepositoriesCmd;

/// <summary>
/// Contem todos os repositorios que manipulam a fila de mensagens.
/// </summary>
public class FilaMensagemCmdRepository : CmdRepositoryModel, IFilaMensagemCmdRepository, IRepository
{
    public FilaMensagemCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public IEnumerable<ResumoFila> SelecionarResumos(string tag, string[] filas, int maxRetiradas)
    {
        ISqlCmd cmd = FilaMensagemQuery.CreateSelecionarResumos(tag, filas, maxRetiradas);
        // The mapped sequence is returned as it comes. Any filtering by tag, filas or maxRetiradas
        // happens inside the query built above, not here.
        return ExecutarSelectInterno(cmd, FilaMensagemMap.MapToResumoFila);
    }
}
