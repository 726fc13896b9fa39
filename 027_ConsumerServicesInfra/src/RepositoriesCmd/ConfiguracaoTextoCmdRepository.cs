/*
 * Looks up one text configuration value by parameter name. ConfiguracaoTextoDbQuery builds the
 * select, and ConfiguracaoTextoMap.MapValor turns each row into a string.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.Services.Infra.RepositoriesCmd.Queries;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using System.Data;
using System.Linq;
using CALVONO.Common.Data.Command;
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.Services.Infra.RepositoriesCmd;

/// <summary>
/// Contem todos os repositorios que afetaram a tabela Configuracao.
/// </summary>
public class ConfiguracaoTextoCmdRepository : CmdRepositoryModel, IConfiguracaoTextoCmdRepository, IRepository
{
    public ConfiguracaoTextoCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public string SelecionarValor(string parametro)
    {
        var cmd = ConfiguracaoTextoDbQuery.SelecionarValor(parametro);
        var list = ExecutarSelectInterno(cmd, ConfiguracaoTextoMap.MapValor);
        // Yields null when the list is null or empty. When several rows match, only the first
        // value is returned.
        return list?.FirstOrDefault();
    }
}
