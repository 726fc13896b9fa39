/*
 * Runs the NfceQuery.RemoverConsolidacao command for a cutoff date and returns the result of
 * ExecutarUpdateInterno.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.Command;
using System;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd;

public class NfceCmdRepository : CmdRepositoryModel, INfceCmdRepository
{
    public NfceCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public int? RemoverConsolidacao(DateTime emissaoApos)
    {
        var cmd = NfceQuery.RemoverConsolidacao(emissaoApos);
        // emissaoApos is used only to build the query, and that query decides which rows count as
        // issued after the cutoff.
        return ExecutarUpdateInterno<FbParameter>(cmd);
    }
}
