/*
 * Returns the first ProviderIdInfo, wrapped in a single response.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;

using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	public interface IIntegracaoConfigService
	{
		SingleResponse<ProviderIdInfo> SelecionarPrimeiroProviderId();
	}

}
