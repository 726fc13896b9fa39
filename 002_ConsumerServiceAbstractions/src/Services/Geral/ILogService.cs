/*
 * Criar returns an int, not a long as in ILogGeralService, and its NovoLogParam is the LogModels
 * type of that name.
 */
using Consumer.CommonObjects.Responses;

using Consumer.ServiceAbstractions.Services.Geral.LogModels;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface ILogService
	{
		SingleResponse<int> Criar(NovoLogParam param);

		SingleResponse<LogDto> Salvar(LogDto dto);
	}

}
