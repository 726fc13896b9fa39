/*
 * Saves and reads one MetaConfigurations object, and returns DadosMensagem data for a given int
 * codCliente.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;
using Consumer.ServiceAbstractions.Services.Meta.MetaModels;

namespace Consumer.ServiceAbstractions.Services.Meta
{

	public interface IMetaService
	{
		IExecutionResponse SaveMetaConfigurations(MetaConfigurations metaConfigurations);

		SingleResponse<MetaConfigurations> GetMetaConfigurations();

		SingleResponse<DadosMensagem> GetCustomerData(int codCliente);
	}

}
