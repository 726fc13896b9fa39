/*
 * Reads only the PROVIDERID column of a row into a new ProviderInfo, narrowing it through
 * Helper.ToInt16, so any other ProviderInfo members keep their initial values.
 */
using System.Data;
using CALVONO.Common;
using Consumer.ServiceAbstractions.RepositoriesCmd.OrderIntegrationCmd;

namespace Consumer.Services.Infra.RepositoriesCmd.Mapping
{
    public static class OrderIntegrationMap
    {
        public static ProviderInfo MapToProviderInfo(IDataReader reader)
        {
            var retorno = new ProviderInfo();
            retorno.ProviderID = Helper.ToInt16(reader["PROVIDERID"]);

            return retorno;

        }
    }
}
