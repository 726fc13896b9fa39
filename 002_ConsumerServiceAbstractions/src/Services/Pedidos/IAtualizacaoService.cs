/*
 * Single asynchronous call taking an origin string and returning an execution response task.
 */
using Consumer.CommonObjects.Responses;

using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	public interface IAtualizacaoService
	{
		Task<IExecutionResponse> UpdateTokenAsync(string origem);
	}

}
