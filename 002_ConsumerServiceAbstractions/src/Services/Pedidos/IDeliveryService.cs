/*
 * Declares calls keyed by an int codPedido that select, create, link and unlink a client, link an
 * address, update status, delivery type, note and schedule, validate, and assign a fee.
 * VerificarTaxaEntregaAsync is the only asynchronous member; two listings return integrated orders
 * and the schedules for a date.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

using Consumer.CommonObjects.Responses;

using CALVONO.Common;

using System;
using System.Threading.Tasks;

namespace Consumer.ServiceAbstractions.Services.Pedidos
{

	public interface IDeliveryService
	{
		SingleResponse<DeliveryDto> Selecionar(int codPedido);

		IExecutionResponse Criar(int codigo);

		IExecutionResponse VincularCliente(int codPedido, int codCliente);

		IExecutionResponse DesvincularCliente(int codPedido);

		IExecutionResponse VincularEndereco(int codPedido, int codEndereco);

		Task<SingleResponse<VerificacaoTaxaModel>> VerificarTaxaEntregaAsync(int codPedido, int codEndereco, bool forcarAtualizacao);

		IExecutionResponse AtualizarStatus(int codPedido, AtualizacaoStatusParam param);

		IExecutionResponse AtualizarTipoEntrega(int codPedido, EntregaTipos tipo);

		IExecutionResponse AtualizarObservacao(int codPedido, string observacao);

		/// <summary>
		/// The nullable DateTime lets a caller pass null as well as a date.
		/// </summary>
		IExecutionResponse AtualizarAgendamento(int codPedido, DateTime? datahora);

		IExecutionResponse ValidarEdicao(int codPedido);

		IExecutionResponse ValidarFinalizacao(int codPedido);

		IExecutionResponse AtribuirValorTaxaEntrega(int codPedido);

		ListResponse<PedidoAppEntregadorModel> ListarPedidosIntegrados();

		ListResponse<AgendamentoDeliveryView> ListarAgendamentosPorData(DateTime data);
	}

}
