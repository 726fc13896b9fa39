/*
 * Reads or assigns an identifier, lists pending synchronization items and starts synchronization
 * for one table.
 */
using System;
using System.Collections.Generic;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd.ConnectCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IConnectCmdRepository : IRepository
    {
        string SelecionarId();
        /// <summary>
        /// Takes a Guid, while SelecionarId returns a string.
        /// </summary>
        int? AtribuirIdentificador(Guid identificador);
        IEnumerable<PendenciaSincronizacaoInfo> ListarPendencias();
        int? InicializarSincronizacao(string tabela);
    }
}
