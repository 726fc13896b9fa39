/*
 * Single-call contract with no inputs, returning only an execution response.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IClearService
	{
		IExecutionResponse LimparBase();
	}

}
