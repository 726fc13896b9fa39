using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Consumer.Auth.Provider;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Providers;
using Consumer.Providers.Application.Models;
using Consumer.Services.Pedido;
using Consumer.Services.PedidoOnline;
using Consumer.Services.PedidoOnline.Integracoes.Providers;
using Consumer.Services.PedidoOnline.Modelos;
using Consumer.Utils.Extensions.Logging;
using MeldaNia.Dto;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.PedidosOnline;
using DeliveryIntegration.Domain.Models;
using System.Data.Entity;
using MetaCloud.Api;

namespace Consumer.Services.PedidoOnline
{
	public partial class PedidoOnlineService : ServiceContext
	{
		public async Task<IExecutionResponse> LimparFilaAsync(LimpezaFilaParam param)
		{
			try
			{
				//iFood - quando Pedido não foi encontrado na fila, APAGAR o pedido atendido(DATADELETE = NOW())
				foreach (var pedido in Db.IFOODPEDIDO.Where(p => !p.CODIGOPEDIDOCONSUMER.HasValue && !p.DATADELETE.HasValue))
				{
					//não foi encontrado em novo pedido (aguardando PDV), APAGAR
					if (!param.FilaAgendados.Any(a => a.CodigoPedido == pedido.CODIGOPEDIDOIFOOD))
					{
						// An order counts as waiting only while its code is in FilaAgendados.
						// Anything missing from it is soft-deleted, so an empty FilaAgendados
						// retires every pending iFood order.
						pedido.DATADELETE = DateTime.Now;
						if (string.IsNullOrEmpty(pedido.OBSERVACOES))
						{
							pedido.OBSERVACOES = param.Observacao;
						}
						else
						{
							// The note is appended with a single space each time the queue is
							// cleared. Repeated runs on the same row keep adding to it.
							pedido.OBSERVACOES += " " + param.Observacao;
						}
					}
				}

				//iFood - APAGAR falhas de CANCELAMENTO
				foreach (var pedido in Db.IFOODPEDIDO.Where(p => p.CANCELAMENTOSTATUS == "Solicitado"))
				{
					//falha de CANCELAMENTO marcar como RESOLVIDO e APAGAR o pedido (DATADELETE = NOW())
					if (!param.FilaAgendados.Any(a => a.CodigoPedido == pedido.CODIGOPEDIDOIFOOD))
					{
						pedido.DATADELETE = DateTime.Now;
						if (string.IsNullOrEmpty(pedido.OBSERVACOES))
						{
							pedido.OBSERVACOES = param.Observacao;
						}
						else
						{
							pedido.OBSERVACOES += " " + param.Observacao;
						}
						// Marking the status "Resolvido" takes the order out of this "Solicitado"
						// query on later runs. DATADELETE is set again even if an earlier run had
						// already set it.
						pedido.CANCELAMENTOSTATUS = "Resolvido";
					}
				}
				//meldania - quando Pedido não foi encontrado na fila, APAGAR o pedido atendido(DATADELETE = NOW())
				foreach (var pedido in Db.MELDANIAPEDIDO.Where(p => !p.CODIGOPEDIDOCONSUMER.HasValue && !p.DATADELETE.HasValue))
				{
					//não foi encontrado em novo pedido (aguardando PDV), APAGAR
					if (!param.FilaAgendados.Any(a => a.CodigoPedido == pedido.GUIDPEDIDOMELDANIA))
					{
						pedido.DATADELETE = DateTime.Now;
						if (string.IsNullOrEmpty(pedido.OBSERVACOES))
						{
							pedido.OBSERVACOES = param.Observacao;
						}
						else
						{
							pedido.OBSERVACOES += " " + param.Observacao;
						}
					}
				}
				// One save covers all three EF loops above. The DeliveryHub steps below act
				// outside this context, so an exception there leaves the local retirements already
				// committed.
				this.Db.SaveChanges();

				var statusdh = new string[] { "Novo pedido", "Cancelado" };
				// Only DeliveryHub orders from providers 4, 9, 10 and 11 whose status is "Novo
				// pedido" or "Cancelado" are resolved. The custom-provider range is handled
				// separately below.
				foreach (var pedido in param.Fila.Where(p => p.OrigemPedido == OrigemPedidoOnline.DeliveryHub && (p.ProviderId == 4 || p.ProviderId == 9 || p.ProviderId == 10 || p.ProviderId == 11) && statusdh.Contains(p.Status)))
				{
					//não foi encontrado em novo pedido (aguardando PDV), RESOLVER
					if (!param.FilaAgendados.Any(a => a.CodigoPedido == pedido.CodigoPedido))
					{
						//somente aqueles que estão com status = Novo Pedido ou Cancelado
						Bloco.DeliveryHubData.ResolverPedido(pedido.CodigoPedido.ToInt32());
					}
				}

				// Shared by every cancellation request in the loop below; TipoCancelamento stays
				// null and the reason is always "Atendimento recusado".
				var cancelparam = new CancelamentoPedidoParam
				{
					TipoCancelamento = null,
					Motivo = "Atendimento recusado",
				};

				// Custom delivery providers are those with ProviderId at or above
				// CodigoInicialProviderDeliveryCustom. They are cancelled, not resolved, and each
				// request is awaited in turn, so the first failure stops the rest.
				foreach (var pedido in param.Fila.Where(p => p.OrigemPedido == OrigemPedidoOnline.DeliveryHub && p.ProviderId >= Consumer.ServiceAbstractions.Services.PedidosOnline.ConstantesPedidoOnline.CodigoInicialProviderDeliveryCustom && statusdh.Contains(p.Status)))
				{
					//não foi encontrado em novo pedido (aguardando PDV), RECUSAR
					if (!param.FilaAgendados.Any(a => a.CodigoPedido == pedido.CodigoPedido))
					{
						//somente aqueles que estão com status = Novo Pedido ou Cancelado
						await Bloco.DeliveryHub.SolicitarCancelamentoPedidoAsync(pedido.CodigoPedido.ToInt32(), cancelparam);
					}
				}

				return new ExecutionResponse();
			}
			catch (Exception exception)
			{
				this.Logger?.WriteException(exception);
				return new ExecutionResponse(exception);
			}
		}
		public bool VerificarPrimeiroPedido(PedidoOnlineViewModel pedidoSelecionado)
		{
			if (pedidoSelecionado.OrigemPedido == OrigemPedidoOnline.DeliveryHub)
			{
				var pedidoFromJsonDeliveryHub = JsonConvert.DeserializeObject<PedidoModel>(pedidoSelecionado.Json);
				if (pedidoFromJsonDeliveryHub == null)
					return true;

				var customer = pedidoFromJsonDeliveryHub.Customer;
				if (customer == null)
					return true;

				// A customer without LocalId has no local contact yet, so the order counts as the
				// first. A null order or customer is also treated as first.
				return customer.LocalId == null;
			}
			else if (pedidoSelecionado.OrigemPedido == OrigemPedidoOnline.MeldaNia)
			{
				var pedidoFromJsonMd = JsonConvert.DeserializeObject<MdPedidoDto>(pedidoSelecionado.Json);

				using (var db = new ConsumerContext(Settings.Conexao))
				{
					var keyCodigoConsumidor = pedidoFromJsonMd.CodigoConsumidor.ToString();
					var keyEmail = pedidoFromJsonMd.MdClienteDto?.Email;
					// The phone is normalised with FormatarTelefone before matching, so the lookup
					// compares the formatted form. The null-conditional covers only a missing
					// MdClienteDto.
					var keyTelefone = pedidoFromJsonMd.MdClienteDto?.Telefone01.FormatarTelefone();

					var clienteIntegracao = default(CLIENTEINTEGRACAO);
					// clienteIntegracao is passed by value, so the record the search finds is
					// never seen here.
					var cliente = BuscarClienteExistenteMeldaNia(db, clienteIntegracao, keyCodigoConsumidor, keyEmail, keyTelefone);
					if (cliente == null)
						return true;

					// The customer is first only when no PEDIDOS row references the matched
					// contact.
					return !db.PEDIDOS.Any(p => p.CODIGOCONTATOCLIENTE == cliente.CODIGO);
				}
			}
			else
			{
				// Origins other than DeliveryHub and MeldaNia are never treated as a first order.
				return false;
			}
		}


		/// <summary>
		/// Matching order: a live "meldania" integration code first, then e-mail, then phone. Phone
		/// is tried only when e-mail found nothing. Returns null when nothing matches.
		/// </summary>
		private CONTATOS BuscarClienteExistenteMeldaNia(ConsumerContext db, CLIENTEINTEGRACAO clienteIntegracao, string keyCodigoConsumidor, string keyEmail, string keyTelefone)
		{
			//consultar primeiro por CODIGOINTEGRACAO = Codigo do Consumidor
			clienteIntegracao = db.CLIENTEINTEGRACAO
				.FirstOrDefault(x => x.ORIGEM == "meldania" && x.CODIGOINTEGRACAO == keyCodigoConsumidor && !x.DATADELETE.HasValue);
			if (clienteIntegracao != null)
			{
				return clienteIntegracao.CONTATOS;
			}
			else
			{
				//se não encontrar por CODIGOINTEGRACAO, tenta encontrar um CONTATO do tipo cliente caso não possua CLIENTEINTEGRACAO
				CONTATOS contato = null;
				//buscar por email
				if (!string.IsNullOrEmpty(keyEmail))
					contato = db.CONTATOS.RetornarPrimeiroClientePorEmail(keyEmail);

				//buscar por telefone
				if (!string.IsNullOrEmpty(keyTelefone) && contato == null)
					contato = db.CONTATOS.RetornarPrimeiroClientePorTelefone(keyTelefone);

				//verificar se o contato encontrado já possui o CODIGOINTEGRACAO. Não pode conectar CODIGOINTEGRACAO com outro já existente
				if (contato != null && PossuiCodigoIntegracao(contato.CODIGO, "meldania"))
				{
					// A contact already linked to a different MeldaNia integration code is
					// rejected, so two codes never share one contact. The caller then treats the
					// order as a first order.
					contato = null;
				}

				return contato;
			}
		}

		internal static string ConcatenarObservacoes(params string[] observacoes) => JuntarObservacoes(observacoes);

		internal static string JuntarObservacoes(string[] observations)
		{
			// Null, empty and whitespace-only entries are skipped, so no blank lines appear. An
			// empty array yields an empty string.
			return string.Join(
				Environment.NewLine,
				observations.Where(s => !string.IsNullOrWhiteSpace(s)));
		}

	}
}
