/*
 * Single check returning a bool for an int codPedido.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	public interface IIFoodService
	{
		SingleResponse<bool> VerificarItensPendentes(int codPedido);
	}

}
