using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	/// <summary>
	/// Marketplace integration for orders: info, delivery release, delivery requests and tracking.
	/// </summary>
	public interface IIntegracaoPedidoService
	{
		/// <summary>
		/// faultItens controls how item faults are reported in the info.
		/// </summary>
		SingleResponse<IntegracaoInfoModel> ObterInfoIntegracao(int codPedido, bool faultItens);

		SingleResponse<IntegracaoEntregaInfoModel> ObterInfoIntegracaoEntrega(int codPedido);

		/// <summary>
		/// Obtém a verificação de existência de solicitação de entrega para as coordenadas fornecidas 
		/// nos marketplaces integrados
		/// </summary>
		/// <param name="provider">Provedor de origem do pedido obtido do pedidos.ori_tipo</param>
		/// <param name="subProvider">Provedor de origem de segunda nível obtido do pedidos.ori_codigo</param>
		/// <param name="latitude">Coordenada latitude do pedido</param>
		/// <param name="longitude">Coordenada longitude do pedido</param>
		/// <returns>Retorna o objeto <see cref="LiberacaoDeliveryModel"/> que verifica se a solicitação de entrega
		/// está liberada nos marketplaces integrados</returns>
		Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(
			OrderOriginProvider provider, 
			OpenDeliveryOriginProvider? subProvider, 
			double latitude, 
			double longitude);

		/// <summary>
		/// Obtém a verificação de existência de solicitação de entrega para o pedido informado 
		/// nos marketplaces integrados
		/// </summary>
		/// <param name="provider">Provedor de origem do pedido obtido do pedidos.ori_tipo</param>
		/// <param name="subProvider">Provedor de origem de segunda nível obtido do pedidos.ori_codigo</param>
		/// <param name="codPedido">Código do pedido</param>
		/// <returns>Retorna o objeto <see cref="LiberacaoDeliveryModel"/> que verifica se a solicitação de entrega
		/// está liberada nos marketplaces integrados</returns>
		Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(
			OrderOriginProvider provider,
			OpenDeliveryOriginProvider? subProvider,
			int codPedido);

		/// <summary>
		/// Solicita a entrega no integrador para o pedido informado
		/// </summary>
		/// <param name="provider">Provedor de origem do pedido obtido do pedidos.ori_tipo</param>
		/// <param name="subProvider">Provedor de origem de segunda nível obtido do pedidos.ori_codigo</param>
		/// <param name="codPedido">Código do pedido</param>
		/// <param name="codUsuario">Código do usuário</param>
		/// <param name="cotacaoId">Código da cotação</param>
		/// <param name="formaPagamento">Modelo com a forma de pagamento da entrega</param>
		/// <returns>Retorna o objeto <see cref="RetornoSolicitacaoDeliveryModel"/> que indica o status do processamento</returns>
		Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregaDeliveryAsync(
			OrderOriginProvider provider, 
			OpenDeliveryOriginProvider? subProvider, 
			int codPedido, 
			int codUsuario, 
			string cotacaoId,
			FormaPagamentoEntrega formaPagamento);

		/// <summary>
		/// Tracking of the delivery requested for this order.
		/// </summary>
		Task<SingleResponse<RastreamentoPedidoResponseModel>> ObterRastreamentoEntregaAsync(int codigoPedido);
	}
}
