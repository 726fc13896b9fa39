/*
 * Reads the system configuration and sets the product-import flag. Each operation builds its
 * command with ConfigQuery and runs it on the base-class connection.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using CALVONO.Common.Data.Command;
using System.Data;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.Services.Infra.RepositoriesCmd;
public class ConfigCmdRepository : CmdRepositoryModel, IConfigCmdRepository, IRepository
{
    public ConfigCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels.SistemaConfig Selecionar()
    {
        var cmd = ConfigQuery.CreateSelecao();
        var list = ExecutarSelectInterno(cmd, ConfigMap.MapToSistemaConfig);
        // Returns the first mapped row, or null when the query returns no rows. Any extra rows are
        // ignored.
        return list.Any() ? list.FirstOrDefault() : null;
    }

    public int? ImportarProdutos(bool valor)
    {
        var cmd = ConfigQuery.CreateUpdateImportarProduto(valor);
        // Returns whatever ExecutarUpdateInterno reports, called with the Firebird client's
        // parameter type.
        return ExecutarUpdateInterno<FbParameter>(cmd);
    }
}
