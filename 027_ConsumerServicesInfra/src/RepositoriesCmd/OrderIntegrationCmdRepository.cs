/*
 * Looks up provider information for a single order, using an OrderIntegrationQuery command mapped
 * by OrderIntegrationMap.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd;
using System.Data;
using System.Linq;
using static Consumer.Services.Infra.RepositoriesCmd.Queries.OrderIntegrationQuery;
using static Consumer.Services.Infra.RepositoriesCmd.Mapping.OrderIntegrationMap;
using CALVONO.Common.Data.Command;
using Consumer.Abstractions.Data.Sql;
using Consumer.ServiceAbstractions.RepositoriesCmd.OrderIntegrationCmd;

namespace Consumer.Services.Infra.RepositoriesCmd
{
    public class OrderIntegrationCmdRepository : CmdRepositoryModel, IOrderIntegrationCmdRepository
    {
        public OrderIntegrationCmdRepository(IDbConnection connection) : base(connection) { }

        /// <summary>
        /// The query comes back as SqlExecData, so this uses the overload that reads Command and
        /// Parameters from it. It returns the first mapped row, or the default when there is none.
        /// </summary>
        public ProviderInfo SelecionarProviderInfo(int codPedido)
        {
            var sqlExec = CreateSelecaoProviderInfoPedido(codPedido);
            var data = ExecutarSelectInterno(sqlExec, MapToProviderInfo);
            return data.FirstOrDefault();
        }
    }
}
