/*
 * Offers general database reads: arbitrary mapped queries, the statement list from FbDbQuery, and
 * the server's date/time, mode and version.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Mapping.DbMap;
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Abstractions.Data.Sql;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class DbCmdRepository : CmdRepositoryModel, IDbCmdRepository
    {
        public DbCmdRepository(IDbConnection connection) : base(connection) { }

        /// <summary>
        /// Passes any ISqlCmd and mapper straight to the base select, so the caller controls both
        /// the SQL and the row mapping.
        /// </summary>
        public IEnumerable<T> GetData<T>(ISqlCmd cmd, Func<IDataReader, T> mapFunc)
        {
            return ExecutarSelectInterno(cmd, mapFunc);
        }

        public IEnumerable<SqlStatement> GetStatements()
        {
            var cmdQuery = FbDbQuery.CreateSelecaoComandos();
            // Null select parameters mean no filters, ordering or pagination are added to the
            // FbDbQuery command.
            return ExecutarSelectInterno(null, cmdQuery, MapToSqlStatement);
        }

        public DateTime ObterDataHora()
        {
            var sqlCmd = DbQuery.CreateSelecaoDataHora();
            var data = ExecutarSelectInterno(sqlCmd, MapToDataHora);
            // With no rows this returns default(DateTime), which is DateTime.MinValue, and does
            // not raise an error.
            return data.FirstOrDefault();
        }

        public string ObterServerMode()
        {
            var sqlCmd = FbDbQuery.ObterServerMode();
            var data = ExecutarSelectInterno(sqlCmd, MapToServerMode);
            // Yields null when the query returns no rows.
            return data?.FirstOrDefault();
        }

        public string ObterVersaoServidor()
        {
            var sqlCmd = FbDbQuery.ObterVersaoServidor();
            var data = ExecutarSelectInterno(sqlCmd, MapToVersaoServidor);
            // Like the server mode read: the first mapped value, or null when there are no rows.
            return data?.FirstOrDefault();
        }
    }
}
