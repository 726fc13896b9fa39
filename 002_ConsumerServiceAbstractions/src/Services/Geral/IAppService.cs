/*
 * Single-call contract taking an AppInfo and returning a nullable bool result.
 */
using Consumer.ServiceAbstractions.Services.Geral.AppModels;

using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IAppService
	{
		SingleResponse<bool?> Atualizar(AppInfo info);
	}

}
