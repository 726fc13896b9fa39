/*
 * Clears the synchronization queue and looks up a queue code. Each operation builds its command
 * through FilaSincronizacaoQuery and runs it on the connection held by the base class.
 */
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using CALVONO.Common.Data.Command;
using System.Data;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.Services.Infra.RepositoriesCmd;
public class FilaSincronizacaoCmdRepository : CmdRepositoryModel, IFilaSincronizacaoCmdRepository, IRepository
{
    public FilaSincronizacaoCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public int? Limpar()
    {
        var cmd = FilaSincronizacaoQuery.CriarExclusaoTotal();
        // Returns the value ExecutarUpdateInterno reports for the delete-everything command.
        return ExecutarUpdateInterno(cmd);
    }

    public int? SelecionarEsteOuProximo(int codAtual, int nroMaxTentativa)
    {
        // Stays null when the query returns no rows. Otherwise the first mapped code is returned;
        // for example, rows mapping to 7 and 9 give 7.
        int? retorno = null;
        var cmd = FilaSincronizacaoQuery.CriarSelecaoEsteOuProximo(codAtual, nroMaxTentativa);
        var list = ExecutarSelectInterno(cmd, FilaSincronizacaoMap.MapToCodigo);
        if (list.Any())
        {
            retorno = list.FirstOrDefault();
        }
        return retorno;
    }
}
