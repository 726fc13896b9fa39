/*
 * Two Criar overloads, one taking a parameter object and one taking two strings, both returning a
 * long.
 */
using Consumer.CommonObjects.Responses;

using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface ILogGeralService
	{
		SingleResponse<long> Criar(NovoLogParam param);

		SingleResponse<long> Criar(string origem, string descricao);
	}

}
