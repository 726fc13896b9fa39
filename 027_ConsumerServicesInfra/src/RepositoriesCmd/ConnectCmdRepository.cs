/*
 * Reads and writes the database identifier, lists PendenciaSincronizacaoInfo entries and resets
 * synchronization for a table. Each method does this through a ConnectQuery command and a
 * ConnectMap mapper.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.ConnectQuery;
using static Consumer.Services.Infra.RepositoriesCmd.Mapping.ConnectMap;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class ConnectCmdRepository : CmdRepositoryModel, IConnectCmdRepository
    {
        public ConnectCmdRepository(IDbConnection connection) : base(connection) { }

        /// <summary>
        /// Returns the first mapped value, or null when the query yields no rows. The list is
        /// already materialized, so Any followed by FirstOrDefault reads it without querying twice.
        /// </summary>
        public string SelecionarId()
        {
            var sqlCmd = CreateSelecaoDbID();
            var data = ExecutarSelectInterno(sqlCmd, MapToDbID);
            string resultado = null;
            if (data.Any())
            {
                resultado = data.FirstOrDefault();
            }
            return resultado;
        }

        /// <summary>
        /// Returns the affected-row count, or null when the connection could not be opened.
        /// </summary>
        public int? AtribuirIdentificador(Guid identificador)
        {
            var sqlCmd = CreateAtualizacaoDbID(identificador);
            return ExecutarUpdateInterno(sqlCmd);
        }

        public IEnumerable<PendenciaSincronizacaoInfo> ListarPendencias()
        {
            var sqlCmd = CreateSelecaoPendencias();
            return ExecutarSelectInterno(sqlCmd, MapToPendenciaSincronizacao);
        }

        /// <summary>
        /// The table name goes to CreateMudancaZerarSincronizacao as given; the result is the
        /// affected-row count, or null on a closed connection.
        /// </summary>
        public int? InicializarSincronizacao(string tabela)
        {
            var sqlCmd = CreateMudancaZerarSincronizacao(tabela);
            return ExecutarUpdateInterno(sqlCmd);
        }
    }
}
