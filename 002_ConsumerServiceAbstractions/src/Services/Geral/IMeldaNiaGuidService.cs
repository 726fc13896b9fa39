/*
 * Single update call taking an AtualizacaoParam and returning only an execution response.
 */
using Consumer.CommonObjects.Responses;

using Consumer.ServiceAbstractions.Services.Geral.MeldaNiaGuideModels;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IMeldaNiaGuidService
	{
		IExecutionResponse AtualizarGuid(AtualizacaoParam param);
	}

}
