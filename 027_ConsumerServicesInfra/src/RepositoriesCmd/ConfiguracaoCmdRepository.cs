/*
 * Looks up one configuration value by parameter name. ConfiguracaoDbQuery builds the select, and
 * ConfiguracaoMap.MapValor turns each row into a string.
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
public class ConfiguracaoCmdRepository : CmdRepositoryModel, IConfiguracaoCmdRepository, IRepository
{
    public ConfiguracaoCmdRepository(IDbConnection connection) : base(connection)
    {
    }

    public string SelecionarValor(string parametro)
    {
        var cmd = ConfiguracaoDbQuery.SelecionarValor(parametro);
        var list = ExecutarSelectInterno(cmd, ConfiguracaoMap.MapValor);
        // Yields null when the list is null or empty. When several rows come back, only the first
        // is returned.
        return list?.FirstOrDefault();
    }
}
