/*
 * Runs the NfeQuery.RemoverConsolidacao command for a cutoff date and returns the value from
 * ExecutarUpdateInterno.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.Command;
using System;
using System.Data;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class NfeCmdRepository : CmdRepositoryModel, INfeCmdRepository
    {
        public NfeCmdRepository(IDbConnection connection) : base(connection)
        {
        }

        public int? RemoverConsolidacao(DateTime emissaoApos)
        {
            var cmd = NfeQuery.RemoverConsolidacao(emissaoApos);
            // emissaoApos only feeds the query, and the query itself decides which Nfe rows are
            // affected.
            return ExecutarUpdateInterno<FbParameter>(cmd);
        }
    }
}
