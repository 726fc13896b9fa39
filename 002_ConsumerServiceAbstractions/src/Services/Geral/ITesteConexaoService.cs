/*
 * Offers the same quantity-driven call in synchronous and Task-returning form.
 */
using Consumer.CommonObjects.Responses;

using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface ITesteConexaoService
	{
		IExecutionResponse Simular(int quantidade);

		Task<IExecutionResponse> SimularAsync(int quantidade);
	}

}
