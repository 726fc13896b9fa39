/*
 * Returns, for each codCliente, general and consolidated info and a list of nullable int product
 * codes sized by primeiros, plus a nullable start DateTime.
 */
using Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd;

using Consumer.CommonObjects.Responses;

using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{
	public interface IConsolidadoService
	{
		SingleResponse<InfoPedidoGeral> RetornarInfoGeralPedido(int codCliente);

		SingleResponse<DateTime?> RetornarInicio();

		SingleResponse<InfoPedidoConsolidado> RetornarConsolidadoPedido(int codCliente);

		ListResponse<int?> RetornarCodigoProdutosPreferidos(int codCliente, int primeiros);
	}

}
