/*
 * Low-level database access that runs an ISqlCmd and maps rows to T, plus server time, mode and
 * version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IDbCmdRepository
    {
        /// <summary>
        /// mapFunc turns an IDataReader into one T.
        /// </summary>
        IEnumerable<T> GetData<T>(ISqlCmd cmd, Func<IDataReader, T> mapFunc);

        IEnumerable<SqlStatement> GetStatements();

        DateTime ObterDataHora();

        string ObterServerMode();

        string ObterVersaoServidor();
    }
}
