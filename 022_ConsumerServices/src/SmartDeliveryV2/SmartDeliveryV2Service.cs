using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.Common.Db;
using Consumer.Services;
using System;
using Consumer.Services.Config;
using Consumer.Services.V20;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Context;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.ServiceAbstractions.Services.Pedidos;
using ComumPedidoModels = Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using DeliveryModels = Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using PedidoImpressaoModels = Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using Consumer.Services.SmartDeliveryV2.Models;
using Consumer.Resources.Services;

namespace Consumer.Services.SmartDeliveryV2
{
	public class SmartDeliveryV2Service : ServiceContext
	{
		private IComumPedidoService srvComumPedido;

		// Provider da rota e chave, memo por instância — lidos da configuração.
		private bool _configRotaCarregada;
		private string _rotaProvider;
		private string _chaveGoogle;

		public SmartDeliveryV2Service() : base() { }

		public SmartDeliveryV2Service(ILogger logger, DbAccessSettings settings)
		: base(logger, settings) { }

		public SmartDeliveryV2Service(ILogger logger, CALVONO.Consumer.Data.Context.ConsumerContext context)
		: base(logger, context) { }

		public override void Inicializar()
		{
			srvComumPedido = SrvFactory?.CriarComumPedidoService();
		}

		// Pedidos ativos para o Smart Delivery — somente delivery por entrega (CODIGOTIPOENTREGA = 1)
		// com endereço estruturado, ainda não fechados e com status entre os informados.
		// Ordenados pelos mais antigos.
		private IQueryable<PEDIDOS> ListarPedidos(params string[] statusDelivery)
		{
			return Db.PEDIDOS.Listar()
				.Where(p => p.CONTATOS != null          // pedidos de entrega possuem cliente (contato) cadastrado
					&& p.DATAFECHAMENTO == null           // pedido ainda em andamento
					&& p.DELIVERY.CODIGOTIPOENTREGA == 1  // somente delivery por entrega
					&& p.DELIVERY.ENDERECODB != null      // com endereço estruturado para geocodar/roteirizar
					&& statusDelivery.Contains(p.DELIVERY.STATUS))
				.OrderBy(p => p.DATAABERTURA);            // ordena pelos mais antigos
		}

		// Revalida a rota que recebe os pedidos: a rota pode ter sido excluída
		// (DATADELETE preenchido) ou ter pedido já em "saiu para entrega"/finalizado — nesses
		// casos lança Exception em vez de atribuir o pedido a uma rota que não aceita mais pedidos.
		// Consultas em NoTracking para não anexar entidades ao change tracker.
		private void RevalidarRotaExistente(int grupoId)
		{
			// Only DATADELETE is projected; a missing row gives null and makes the route be
			// rejected.
			var projetado = this.Db.GRUPOENTREGA.AsNoTracking()
				.Where(g => g.CODIGO == grupoId)
				.Select(g => new { g.DATADELETE });

			var grupo = projetado.FirstOrDefault();

			var statusEntregas = this.Db.PEDIDOGRUPOENTREGA.AsNoTracking()
				.Where(r => r.CODIGOGRUPOENTREGA == grupoId
					&& r.PEDIDOS.DATADELETE == null)
				.Select(r => new { r.PEDIDOS.DATAFECHAMENTO, Status = r.PEDIDOS.DELIVERY.STATUS })
				.ToList()
				.Select(p => p.DATAFECHAMENTO.HasValue ? "F" : p.Status);

			var rotaAceita = grupo != null
				&& SmartDeliveryV2Service.RotaAceitaNovosPedidos(grupo.DATADELETE.HasValue, statusEntregas);

			if (!rotaAceita)
			{
				throw new Exception(SmartDeliveryV2Service.MensagemRotaNaoAceita(grupoId));
			}
		}

		// Desfaz alteracoes pendentes no DbContext compartilhado apos uma falha para que
		// um save subsequente nao herde estado stale: entidades Added sao detachadas
		// (itens de grupo tambem saem das navegacoes) e as Modified/Deleted sao recarregadas.
		private void DescartarAlteracoesPendentes()
		{
			try
			{
				// One list holds Added, Modified and Deleted entries; the state is read again
				// inside the loop because detaching an item can change related entries first.
				var entriesAdded = this.Db.ChangeTracker.Entries()
					.Where(e => e.State == EntityState.Added ||
								e.State == EntityState.Modified ||
								e.State == EntityState.Deleted)
					.ToList();

				foreach (var itemGrupo in entriesAdded
					.Where(e => e.State == EntityState.Added)
					.Select(e => e.Entity)
					.OfType<PEDIDOGRUPOENTREGA>())
				{
					// The new item is taken out of both navigations before detaching, otherwise
					// the group or order would keep pointing at an entity the context no longer
					// tracks.
					itemGrupo.GRUPOENTREGA?.PEDIDOGRUPOENTREGA.Remove(itemGrupo);

					if (itemGrupo.PEDIDOS != null && itemGrupo.PEDIDOS.PEDIDOGRUPOENTREGA == itemGrupo)
					{
						itemGrupo.PEDIDOS.PEDIDOGRUPOENTREGA = null;
					}
				}

				foreach (var entry in entriesAdded)
				{
					if (entry.State == EntityState.Added)
					{
						entry.State = EntityState.Detached;
					}
					else if (entry.State != EntityState.Detached)
					{
						entry.Reload();
					}
				}
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
			}
		}

		// Mensagem padronizada quando a rota alvo ja saiu para entrega ou foi excluída.
		// Usada tanto na verificação inicial de AgruparPedidosAsync quanto em RevalidarRotaExistente.
		private static string MensagemRotaNaoAceita(int grupoId) =>
			$"A rota #{grupoId} já saiu para entrega ou foi excluída. Atualize a tela e escolha outra rota.";

		// Predicado puro de aceitação de uma rota existente para receber novos pedidos:
		// rota excluída ou com algum pedido saído (S) ou finalizado (F) não aceita.
		internal static bool RotaAceitaNovosPedidos(bool rotaExcluida, IEnumerable<string> statusDosPedidos)
		{
			if (rotaExcluida)
				return false;

			return !statusDosPedidos.Any(s => s == "S" || s == "F");
		}

		// Função pura de transição de status ao entrar num grupo:
		// aberto (I) vira em produção (P); demais seguem inalterados.
		internal static string StatusAoAgrupar(string status)
		{
			return status == "I" ? "P" : status;
		}

		// Motivo pelo qual um pedido não pode entrar em uma rota, ou null quando pode.
		// Com "Agrupar somente pedidos prontos" ativo, só pedidos prontos (A) entram;
		// caso contrário, são aceitos I, P e A.
		internal static string MotivoRecusaAgrupamento(int codigoPedido, string status, bool somenteProntos)
		{
			if (somenteProntos && status != "A")
				return $"O pedido {codigoPedido} ainda não está Pronto (configuração \"Agrupar somente pedidos prontos\" ativa).";

			if (status != "I" && status != "P" && status != "A")
				return string.Format(SmartDeliveryServiceRes.StatusPedidoNaoPermiteAgrupamento, codigoPedido);

			return null;
		}

		// Sequência do fluxo de status do delivery: Aberto → Produção → Pronto →
		// Saiu para entrega → Entregue.
		private static readonly string[] OrdemStatusDelivery =
		{
			"I",
			"P",
			"A",
			"S",
			"F"
		};

		// Posição no fluxo, ou -1 quando o status não participa da esteira (cancelado, desconhecido).
		private static int EstagioStatus(string status)
		{
			return System.Array.IndexOf(OrdemStatusDelivery, status);
		}

		// Lê a flag "Agrupar somente pedidos prontos"; em caso de erro assume false.
		private bool ObterAgruparSomenteProntos()
		{
			try
			{
				var configSrv = new ConfiguracaoService(this.Logger, this.Db);
				return configSrv.RetornarConfiguracao<bool>(ParametrosEnum.SdAgruparSomenteProntos).Model;
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return false;
			}
		}

		// Carrega provider de rota e chave Google uma vez por instância.
		private void CarregarConfigRota()
		{
			if (_configRotaCarregada)
			{
				return;
			}

			_configRotaCarregada = true;
			_rotaProvider = "Local";

			try
			{
				var configSrv = new ConfiguracaoService(this.Logger, this.Db);

				_rotaProvider = configSrv.RetornarConfiguracao<string>(ParametrosEnum.SdRotaProvider).Model;
				_chaveGoogle = configSrv.RetornarConfiguracao<string>(ParametrosEnum.ChaveLocalGoogleMapsApi).Model;
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
			}

			// Sem chave configurada, qualquer modo cai no provider local.
			if (string.IsNullOrEmpty(_chaveGoogle) || string.IsNullOrEmpty(_rotaProvider))
			{
				_rotaProvider = "Local";
			}
		}

		// Atualiza PEDIDOGRUPOENTREGA.SEQUENCIA do grupo.
		// Com Google selecionado, pede a melhor ordem ao Google Directions a partir da loja.
		// Sem Google, ou mediante erro, faz fallback no otimizador local.
		private async Task OtimizarSequenciaGrupoAsync(GRUPOENTREGA grupoDb, CancellationToken ct = default)
		{
			// Every failure is logged and swallowed so that grouping or ungrouping still commits
			// with whatever sequence was already set.
			try
			{
				var config = Db.CONFIG.FirstOrDefault();
				var startLat = config?.LAT;
				var startLon = config?.LON;
				// A store at 0,0 is treated as having no coordinates; the method then returns
				// before touching SEQUENCIA, so the previous order, including any gap left by a
				// removal, is kept.
				if (startLat.GetValueOrDefault() == 0 && startLon.GetValueOrDefault() == 0)
				{
					// Sem coordenadas da loja, nada a fazer.
					return;
				}

				// Only items not marked Deleted are sequenced, so a row removed in the same unit
				// of work (DesagruparPedido) does not take a slot; gaps left by the removal are
				// closed by the renumbering below.
				var itensAtivos = grupoDb.PEDIDOGRUPOENTREGA
					.Where(r => Db.Entry(r).State != EntityState.Deleted)
					.OrderBy(r => r.SEQUENCIA)
					.ToList();

				var itensComGeo = itensAtivos
					.Where(r => r.PEDIDOS != null &&
								r.PEDIDOS.DATADELETE == null &&
								r.PEDIDOS.DELIVERY != null &&
								r.PEDIDOS.DELIVERY.ENDERECODB != null &&
								r.PEDIDOS.DELIVERY.ENDERECODB.LAT.HasValue &&
								r.PEDIDOS.DELIVERY.ENDERECODB.LON.HasValue)
					.ToList();
				var itensSemGeo = itensAtivos.Except(itensComGeo).ToList();

				var otimizadoPorGoogle = false;
				SdRotaGoogleResultado googleResultado = null;

				CarregarConfigRota();
				var tentarGoogle = _rotaProvider == "Google" && itensComGeo.Count > 1;

				if (tentarGoogle)
				{
					var waypoints = itensComGeo
						.Select(r => new[] { r.PEDIDOS.DELIVERY.ENDERECODB.LAT.Value, r.PEDIDOS.DELIVERY.ENDERECODB.LON.Value })
						.ToList();

					googleResultado = await GoogleDirectionsProvider.TryObterRotaAsync(
						_chaveGoogle,
						startLat.Value,
						startLon.Value,
						waypoints,
						true,
						this.Logger,
						ct);

					// A missing or partial order leaves otimizadoPorGoogle false, so the local
					// optimizer below still runs instead of keeping a half-applied Google order.
					if (googleResultado?.OrdemWaypoints != null && googleResultado.OrdemWaypoints.Length == itensComGeo.Count)
					{
						// OrdemWaypoints holds indexes into the list sent to the provider, so it
						// is only applied when its length matches; with 3 stops and an order of
						// [2,0,1] the third stop becomes sequence 1.
						itensComGeo = googleResultado.OrdemWaypoints.Select(i => itensComGeo[i]).ToList();
						otimizadoPorGoogle = true;
						this.Logger?.WriteInfo($"Sequência do grupo {grupoDb.CODIGO} otimizada via Google Directions ({googleResultado.DistanciaMetros} m).");
					}
				}

				// Fallback local quando o Google não está habilitado ou não retornou a ordem.
				if (!otimizadoPorGoogle && itensComGeo.Count > 1)
				{
					var sortInput = itensComGeo
						.Select(r => new[] { r.PEDIDOS.DELIVERY.ENDERECODB.LAT.Value, r.PEDIDOS.DELIVERY.ENDERECODB.LON.Value })
						.ToList();
					var ordem = OtimizadorRotaLocal.Ordenar(startLat.Value, startLon.Value, sortInput);
					itensComGeo = ordem.Select(i => itensComGeo[i]).ToList();
				}

				// Sequences are always rewritten from 1 without gaps: geocoded stops first in
				// route order, then stops without coordinates in their previous relative order.
				var seq = 0;
				foreach (var item in itensComGeo)
				{
					item.SEQUENCIA = ++seq;
				}

				// Itens sem coordenada vão para o final da lista.
				foreach (var item in itensSemGeo)
				{
					item.SEQUENCIA = ++seq;
				}

				// Cacheia a rota obtida; a chave inclui o conjunto de pedidos + ordem.
				if (otimizadoPorGoogle)
				{
					// The cache key is built after the renumbering so it matches the (pedido,
					// SEQUENCIA) pairs that PreencherRotaGoogleAsync later reads back from the
					// persisted rows; building it before would never produce a hit.
					var pares = itensComGeo.Select(r => new KeyValuePair<int, int?>(r.CODIGOPEDIDO, r.SEQUENCIA));
					var chave = GoogleDirectionsProvider.MontarChaveCache(pares);
					GoogleDirectionsProvider.GravarNoCache(chave, googleResultado);
				}
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
			}
		}

		// Preenche polyline, distância e duração da rota no resultado, com origem na loja e
		// waypoints na ordem de entrega já persistida em PEDIDOGRUPOENTREGA.SEQUENCIA.
		// Usa o cache quando disponível. Chamado por ConvertFromAsync quando incluirRota = true.
		private async Task PreencherRotaGoogleAsync(SdGroupResponse resultado, List<PEDIDOGRUPOENTREGA> itensOrdenados, CancellationToken ct)
		{
			try
			{
				CarregarConfigRota();
				if (_rotaProvider != "Google")
				{
					return;
				}

				var comGeo = itensOrdenados
					.Where(r => r.PEDIDOS?.DELIVERY?.ENDERECODB?.LAT != null
						&& r.PEDIDOS?.DELIVERY?.ENDERECODB?.LON != null)
					.ToList();
				if (comGeo.Count == 0)
				{
					return;
				}

				var chave = GoogleDirectionsProvider.MontarChaveCache(
					comGeo.Select(r => new KeyValuePair<int, int?>(r.CODIGOPEDIDO, r.SEQUENCIA)));

				// Re-monta sem chamar a API se o cache ainda estiver fresco (mesmo set+ordem).
				if (GoogleDirectionsProvider.TentarObterDoCache(chave, out var rotaCached))
				{
					resultado.routePolyline = rotaCached.Polyline;
					resultado.routeDistanceMeters = rotaCached.DistanciaMetros;
					resultado.routeDurationSeconds = rotaCached.DuracaoSegundos;
					return;
				}

				var config = Db.CONFIG.FirstOrDefault();
				if (config == null || config.LAT == null || config.LON == null)
				{
					return;
				}

				// Loja como partida, pedidos na ordem já persistida.
				var waypoints = comGeo
					.Select(r => new[] { r.PEDIDOS.DELIVERY.ENDERECODB.LAT.Value, r.PEDIDOS.DELIVERY.ENDERECODB.LON.Value })
					.ToList();

				var rota = await GoogleDirectionsProvider.TryObterRotaAsync(
					_chaveGoogle,
					config.LAT.Value,
					config.LON.Value,
					waypoints,
					false,
					this.Logger,
					ct);
				if (rota == null)
				{
					return;
				}

				GoogleDirectionsProvider.GravarNoCache(chave, rota);
				resultado.routePolyline = rota.Polyline;
				resultado.routeDistanceMeters = rota.DistanciaMetros;
				resultado.routeDurationSeconds = rota.DuracaoSegundos;
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
			}
		}

		// Agrupa pedidos em uma rota de entrega.
		//   existingGroupId == null            -> cria um grupo novo.
		//   existingGroupId != null            -> anexa os pedidos ao grupo existente.
		//
		// A rota alvo é revalidada antes do commit, pois pode ter sido despachada ou excluída
		// enquanto o operador agrupava.
		private async Task<SingleResponse<int>> AgruparPedidosAsync(int[] orders, int? codigoUsuario = null, int? existingGroupId = null, CancellationToken ct = default)
		{
			try
			{
				GRUPOENTREGA grupoDb = null;

				if (existingGroupId != null)
				{
					grupoDb = Db.GRUPOENTREGA.Find(existingGroupId);

					if (grupoDb == null)
						throw new Exception(string.Format(SmartDeliveryServiceRes.GrupoEntregaNaoEncontrado, existingGroupId));

					// Só anexamos a uma rota que não foi excluída e não tem pedido
					// despachado ou finalizado.
					var statusEntregas = grupoDb.PEDIDOGRUPOENTREGA
						.Where(r => r.PEDIDOS != null && r.PEDIDOS.DATADELETE == null)
						.Select(r => r.PEDIDOS.DATAFECHAMENTO != null ? "F" : r.PEDIDOS.DELIVERY?.STATUS);

					if (!SmartDeliveryV2Service.RotaAceitaNovosPedidos(grupoDb.DATADELETE != null, statusEntregas))
					{
						throw new Exception(SmartDeliveryV2Service.MensagemRotaNaoAceita(existingGroupId.Value));
					}
				}

				// Lê config "Agrupar somente pedidos prontos" para decidir quais status
				// o SD aceita como agrupáveis.
				var somenteProntos = ObterAgruparSomenteProntos();

				var pedidosAgrupar = new List<PEDIDOS>();
				foreach (var orderId in orders)
				{
					var pedidoDb = Db.PEDIDOS.Listar()
						.FirstOrDefault(p => p.CODIGO == orderId && p.DATAFECHAMENTO == null);

					if (pedidoDb == null)
						throw new Exception($"O pedido {orderId} foi excluído ou já foi fechado e não pode entrar em uma rota.");

					// An order already linked to any route is refused, even one that is not being
					// dispatched.
					if (pedidoDb.PEDIDOGRUPOENTREGA != null)
						throw new Exception($"O pedido {pedidoDb.CODIGO} já pertence a uma rota de entrega.");

					var status = pedidoDb.DELIVERY.STATUS;
					var motivoRecusa = SmartDeliveryV2Service.MotivoRecusaAgrupamento(pedidoDb.CODIGO, status, somenteProntos);
					if (motivoRecusa != null)
						throw new Exception(motivoRecusa);

					pedidosAgrupar.Add(pedidoDb);
				}

				// Cria o grupo na hora se é um grupo novo. Para grupo existente segue carregado da query acima — vai ser anexado.
				if (grupoDb == null)
				{
					grupoDb = new GRUPOENTREGA { CODIGOUSUARIO = codigoUsuario, DATAINSERT = DateTime.Now };
					Db.GRUPOENTREGA.Add(grupoDb);
				}

				// Ao adicionar à rota, o pedido aberto avança para "em produção";
				// os demais preservam o status original do DELIVERY.
				var mensagemNotificacao = new ComumPedidoModels.MensagemNotificacaoParam
				{
					Alteracao = AlteracoesPedido.DadosPedidoAlterado,
					OrigemOperacao = Consumer.ServiceAbstractions.Services.All.OrigemOperacao.SmartDelivery,
					NomeEstacao = null,
				};

				var pedidosagrupados = new List<int>();
				// New stops are appended after the current highest sequence (0 for an empty or new
				// group); with existing sequences 1..3, two new orders get 4 and 5 before the
				// optimizer reorders them.
				var seq = grupoDb.PEDIDOGRUPOENTREGA.Max(s => s.SEQUENCIA) ?? 0;
				foreach (var pedido in pedidosAgrupar)
				{
					var statusOriginal = pedido.DELIVERY.STATUS;
					var statusNovo = SmartDeliveryV2Service.StatusAoAgrupar(statusOriginal);
					if (statusNovo != statusOriginal)
					{
						pedido.DELIVERY.STATUS = statusNovo;
						pedido.DELIVERY.PREPAROINICIADOEM = DateTime.Now;
					}

					var novaEntrega = new PEDIDOGRUPOENTREGA
					{
						CODIGOPEDIDO = pedido.CODIGO,
						PEDIDOS = pedido,
						SEQUENCIA = ++seq,
						DATAINSERT = DateTime.Now
					};

					grupoDb.PEDIDOGRUPOENTREGA.Add(novaEntrega);

					pedidosagrupados.Add(pedido.CODIGO);

					srvComumPedido.CriarMensagemNotificacao(pedido.CODIGO, mensagemNotificacao);
				}

				// Roteamento de entrega calcula a ordem à medida que os pedidos entram no grupo,
				// a partir do endereço da loja como ponto de partida.
				await OtimizarSequenciaGrupoAsync(grupoDb, ct);

				// Revalida a rota alvo antes de commitar.
				if (existingGroupId != null)
				{
					RevalidarRotaExistente(existingGroupId.Value);
				}

				// SaveChanges runs before authorizing prints and queueing, so those run only for
				// orders whose grouping was committed; a failure after this point is not undone by
				// DescartarAlteracoesPendentes.
				Db.SaveChanges();

				// Autoriza a impressão dos pedidos recem-agrupados, na ordem da rota.
				// Cada pedido tem sua própria sequência de impressão, iniciando em 1.
				var sequencia = 1;
				var pedidosAgrupadosOrdenados = grupoDb.PEDIDOGRUPOENTREGA
					.Where(r => pedidosagrupados.Contains(r.CODIGOPEDIDO))
					.OrderBy(r => r.SEQUENCIA)
					.Select(r => r.CODIGOPEDIDO)
					.ToList();

				foreach (var codigoPedido in pedidosAgrupadosOrdenados)
				{
					AutorizarImpressaoRepresada(codigoPedido, sequencia);
				}

				// Pedidos agrupados vão para a fila de envio após a autorização de impressão.
				var serviceFila = new Consumer.Services.Pedido.PedidoService(this.Logger, this.Db);
				serviceFila.SolicitarEnvioPedidosFila(pedidosagrupados);

				var usuarioId = codigoUsuario.HasValue ? codigoUsuario.Value.ToString() : "sistema";
				this.Logger?.WriteInfo($"Pedido(s) {string.Join(",", orders)} adicionado(s) ao grupo {grupoDb.CODIGO}", usuarioId);

				return new SingleResponse<int>(grupoDb.CODIGO);
			}
			catch (Exception error)
			{
				DescartarAlteracoesPendentes();
				return new SingleResponse<int>(error, error.GetInnerMostExceptionMessage());
			}
		}

		// Agrupa um único pedido em um grupo novo, sem usuário (varredura em segundo plano).
		public Task<SingleResponse<int>> AgruparPedidoAutomaticamente(int orderId, CancellationToken ct = default)
		{
			var orders = new[] { orderId };

			return this.AgruparPedidosAsync(orders, null, null, ct);
		}

		// Manual grouping request from the operator.
		// Delegates to AgruparPedidosAsync carrying both the user id and the
		// optional existingGroupId (null = grupo novo).
		public Task<SingleResponse<int>> AgruparPedidosManual(int[] orders, int codigoUsuario, int? existingGroupId, CancellationToken ct = default)
		{
			return this.AgruparPedidosAsync(orders, codigoUsuario, existingGroupId, ct);
		}

		// Remove um pedido de sua rota. Pedidos já saídos (S) ou entregues (F) não podem ser
		// desagrupados. Se era o último pedido, a rota é marcada como excluída; caso contrário
		// a sequência dos restantes é recalculada. Pedido em produção (P) tem a impressão
		// represada autorizada.
		public async Task<SingleResponse<int>> DesagruparPedido(int orderId, int codigoUsuario, CancellationToken ct = default)
		{
			try
			{
				PEDIDOS pedidoDb = Db.PEDIDOS.Find(orderId);
				if (pedidoDb == null)
					throw new Exception($"O pedido {orderId} não foi encontrado.");

				if (pedidoDb.PEDIDOGRUPOENTREGA == null)
					throw new Exception(string.Format(SmartDeliveryServiceRes.PedidoNaoEstaAgrupado, pedidoDb.CODIGO));

				// Pedidos a caminho/entregues ficam congelados.
				if (pedidoDb.DELIVERY.STATUS == "S" ||
					 pedidoDb.DELIVERY.STATUS == "F")
				{
					throw new Exception($"O pedido {pedidoDb.CODIGO} já saiu para entrega — não é possível desagrupar.");
				}

				var itemGrupo = pedidoDb.PEDIDOGRUPOENTREGA;
				var grupoId = itemGrupo.CODIGOGRUPOENTREGA;

				// Carregado antes da remoção para manter a referência ao grupo.
				GRUPOENTREGA grupoDb = Db.GRUPOENTREGA.Find(grupoId);
				// Checked before Remove, while the item is still in the collection; true means
				// this order is the only one left, so the route is soft-deleted instead of
				// resequenced.
				var removeGrupo = grupoDb.PEDIDOGRUPOENTREGA.All(r => r.CODIGOPEDIDO == pedidoDb.CODIGO);

				Db.PEDIDOGRUPOENTREGA.Remove(itemGrupo);

				// Sem pedidos, a rota é marcada como removida na mesma transação.
				if (removeGrupo)
					grupoDb.DATADELETE = DateTime.Now;
				else	
					await OtimizarSequenciaGrupoAsync(grupoDb, ct);

				await Db.SaveChangesAsync(ct);

				// The status is read after SaveChanges; ungrouping does not change it, so this is
				// the status the order had before.
				if (pedidoDb.DELIVERY.STATUS == "P")
				{
					AutorizarImpressaoRepresada(pedidoDb.CODIGO);
				}

				this.Logger?.WriteInfo($"Pedido {pedidoDb.CODIGO} removido do grupo {grupoId}", codigoUsuario.ToString());

				var mensagemNotificacao = new ComumPedidoModels.MensagemNotificacaoParam
				{
					Alteracao = AlteracoesPedido.DadosPedidoAlterado,
					OrigemOperacao = Consumer.ServiceAbstractions.Services.All.OrigemOperacao.SmartDelivery,
					NomeEstacao = null,
				};
				srvComumPedido.CriarMensagemNotificacao(pedidoDb.CODIGO, mensagemNotificacao);

				return new SingleResponse<int>(orderId);
			}
			catch (Exception error)
			{
				this.Logger?.WriteException(error);
				DescartarAlteracoesPendentes();
				return new SingleResponse<int>(error);
			}
		}

		// Detalhe completo de um pedido.
		public async Task<SingleResponse<SdOrderDetailResponse>> ObterPedidoDetalhe(int codigoPedido)
		{
			var response = new SingleResponse<SdOrderDetailResponse>();
			try
			{
				PEDIDOS db = await Db.PEDIDOS.FindAsync(codigoPedido);
				response.Model = SdOrderDetailResponse.ConvertFrom(db);
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		public async Task<ListResponse<SdOrderDetailItemResponse>> ObterPedidoDetalheItens(int codigoPedido)
		{
			var response = new ListResponse<SdOrderDetailItemResponse>();
			try
			{
				PEDIDOS db = await Db.PEDIDOS.FindAsync(codigoPedido);
				response.Model = SdOrderDetailItemResponse.ConvertFromList(
					db.ITENSPEDIDO.Listar().Where(i => !i.CODIGOPAI.HasValue));
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		// Pedidos elegíveis para entrar em uma rota: status I (Aberto) e ainda sem rota.
		// createdBefore filtra pedidos com DATAABERTURA anterior ao timestamp informado.
		public ListResponse<SdOrderToGroupResponse> ListarPedidosParaProduzir(DateTime? createdBefore = null)
		{
			var response = new ListResponse<SdOrderToGroupResponse>();
			try
			{
				// Só "Aberto" é selecionável aqui.
				var query = ListarPedidos("I")
					.Where(p => p.PEDIDOGRUPOENTREGA == null);

				if (createdBefore != null)
				{
					query = query.Where(p => p.DATAABERTURA < createdBefore);
				}

				response.Model = SdOrderToGroupResponse.ConvertFromList(query);
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		// Pedidos do painel — somente status ativos (não finalizado/cancelado).
		public ListResponse<SdPanelOrderResponse> ListarPedidosPainel()
		{
			var response = new ListResponse<SdPanelOrderResponse>();
			try
			{
				// I (aberto), P (em produção), A (pronto), S (saiu para entrega).
				var query = ListarPedidos(
					"I",
					"P",
					"A",
					"S"
				);
				response.Model = SdPanelOrderResponse.ConvertFromList(query);
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		// Grupos de entrega ativos, com a rota preenchida.
		public async Task<ListResponse<SdGroupResponse>> ListarGrupos(CancellationToken ct = default)
		{
			var response = new ListResponse<SdGroupResponse>();
			try
			{
				// Somente grupos não excluídos que ainda tenham ao menos um pedido
				// ativo, não fechado e não entregue.
				var gruposQuery = Db.GRUPOENTREGA
					.Where(g => g.DATADELETE == null &&
						g.PEDIDOGRUPOENTREGA.Any(r => r.PEDIDOS.DATADELETE == null &&
							r.PEDIDOS.DATAFECHAMENTO == null &&
							r.PEDIDOS.DELIVERY.STATUS != "F"));

				response.Model = await ConvertFromListAsync(gruposQuery, true, ct);
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		// Altera o status de um pedido pelo Smart Delivery.
		//
		// O status só avança no fluxo I → P → A → S; não é possível retroceder nem
		// marcar como entregue (F) por aqui.
		//
		// Pedido em rota que vai para "Saiu para entrega" ('S') despacha a rota inteira
		// via SaiuParaEntregaGrupo.
		public ExecutionResponse AlterarStatusPedido(int codigoPedido, string novoStatus, int codigoUsuario)
		{
			try
			{
				var pedidoDb = this.Db.PEDIDOS.Find(codigoPedido);
				if (pedidoDb?.DELIVERY == null)
					throw new Exception($"Pedido {codigoPedido} não localizado ou não é delivery.");

				var estagioAtual = SmartDeliveryV2Service.EstagioStatus(pedidoDb.DELIVERY.STATUS);
				var estagioNovo = SmartDeliveryV2Service.EstagioStatus(novoStatus);

				// F is inside the flow but is refused here; unknown or cancelled statuses give -1
				// and are refused too.
				if (estagioNovo < 0 || novoStatus == "F")
					throw new Exception($"Status \"{novoStatus}\" não permitido pelo Smart Delivery.");

				// A status that is not part of the flow gives estagioAtual -1, and such an order
				// cannot have its status changed here.
				if (estagioAtual < 0 || estagioNovo <= estagioAtual)
					throw new Exception($"O pedido {codigoPedido} já avançou desta etapa — não é possível retroceder o status pelo Smart Delivery.");

				// Pedido do grupo vai a campo → despacha todos os não-despachados da mesma rota.
				if (novoStatus == "S" && pedidoDb.PEDIDOGRUPOENTREGA != null)
				{
					// The confirmation flag is false, so a route with orders that are not ready
					// comes back as a failure that asks for confirmation, and nothing is
					// dispatched.
					var resultadoGrupo = this.SaiuParaEntregaGrupo(pedidoDb.PEDIDOGRUPOENTREGA.CODIGOGRUPOENTREGA, false, codigoUsuario);
					return new ExecutionResponse(resultadoGrupo.Success)
					{
						ErrorMessage = resultadoGrupo.ErrorMessage,
					};
				}

				var vendaHubSrv = this.SrvFactory.CriarVendaHubService();
				var alteracao = DeliveryModels.AtualizacaoStatusParam
					.Criar(novoStatus, TiposOperacao.Normal, Consumer.ServiceAbstractions.Services.All.OrigemOperacao.SmartDelivery);
				alteracao.CodigoUsuario = codigoUsuario;

				vendaHubSrv.AtualizarStatus(codigoPedido, alteracao)
					.ThrowWhenFalse();

				// Pedido em rota que entra em produção tem a impressão represada autorizada.
				if (novoStatus == "P" && pedidoDb.PEDIDOGRUPOENTREGA != null)
				{
					AutorizarImpressaoRepresada(codigoPedido);
				}

				this.Logger?.WriteInfo($"Status do pedido {codigoPedido} avançado para {novoStatus} pelo Smart Delivery v2", codigoUsuario.ToString());

				return new ExecutionResponse(true);
			}
			catch (Exception error)
			{
				this.Logger?.WriteException(error);
				return new ExecutionResponse(error);
			}
		}

		// Autoriza a impressão represada do pedido a partir da sequência informada e
		// devolve a próxima sequência livre.
		private int AutorizarImpressaoRepresada(int codigoPedido, int sequencia = 1)
		{
			// Primeira sequência = todas as impressões; a seguinte = conta do cliente,
			// gerada só se a flag de impressão de conta após cozinha estiver ativa.
			try
			{
				var pedidoImpressaoSrv = this.SrvFactory.CriarPedidoImpressaoService();

				// The post-increment means the first authorization uses the given sequence and the
				// return value is one past the last one used: given 1 it returns 2, or 3 if the
				// customer receipt is also authorized.
				pedidoImpressaoSrv.AutorizarSequencia(codigoPedido, sequencia++, PedidoImpressaoModels.TiposImpressao.Todas)
					.ThrowWhenFalse();

				var pedidoConfig = ConfiguracaoFlyweight.GetPedidoConfig();
				if (pedidoConfig.ImprimeContaAposCozinhaDelivery)
					pedidoImpressaoSrv.AutorizarSequencia(codigoPedido, sequencia++, PedidoImpressaoModels.TiposImpressao.Cliente)
						.ThrowWhenFalse();
			}
			catch (Exception error)
			{
				this.Logger?.WriteException(error);
			}

			return sequencia;
		}

		// Marca como "saiu para entrega" todos os pedidos ainda não despachados de um grupo.
		//
		// Se o grupo tiver pedidos ainda não prontos, o operador precisa confirmar
		// explicitamente (confirmarNaoProntos) antes do despacho.
		public SingleResponse<SdDespachoRotaResponse> SaiuParaEntregaGrupo(int groupId, bool confirmarNaoProntos, int codigoUsuario)
		{
			try
			{
				var grupo = this.Db.GRUPOENTREGA.Find(groupId);
				if (grupo == null || grupo.DATADELETE != null)
					throw new Exception(string.Format(SmartDeliveryServiceRes.GrupoEntregaNaoEncontrado, groupId));

				// Pedidos do grupo ainda não despachados, na ordem da rota.
				var estagioSaiu = SmartDeliveryV2Service.EstagioStatus("S");
				var pedidosDoGrupo = grupo.PEDIDOGRUPOENTREGA
					.OrderBy(r => r.SEQUENCIA)
					.Select(r => r.PEDIDOS)
					.Where(p => p != null && p.DATADELETE == null && p.DELIVERY != null)
					.Where(p =>
					{
						var estagio = SmartDeliveryV2Service.EstagioStatus(p.DELIVERY.STATUS);
						// Only stages I, P and A are dispatched; orders already at S or F, and
						// statuses outside the flow (-1), are skipped.
						return estagio >= 0 && estagio < estagioSaiu;
					})
					.ToList();

				if (pedidosDoGrupo.Count == 0)
					throw new Exception($"Todos os pedidos da rota {groupId} já saíram para entrega.");

				// Pedidos que ainda não estão prontos (A) são listados no retorno.
				var response = new SdDespachoRotaResponse
				{
					notReadyOrders = pedidosDoGrupo
						.Where(p => p.DELIVERY.STATUS != "A")
						.Select(p => new SdPedidoNaoProntoResponse
						{
							orderId = p.CODIGO,
							orderStatus = p.DELIVERY.STATUS,
						})
						.ToList()
				};

				if (response.notReadyOrders.Count > 0 && !confirmarNaoProntos)
				{
					response.requiresConfirmation = true;
					var ids = string.Join(", ", response.notReadyOrders.Select(p => "#" + p.orderId));
					return new SingleResponse<SdDespachoRotaResponse>(response)
					{
						Success = false,
						ErrorMessage = $"A rota {groupId} tem pedidos que ainda não estão prontos ({ids}). Confirme para despachar mesmo assim.",
					};
				}

				// Instância única reaproveitada entre os pedidos do grupo.
				var vendaHubSrv = this.SrvFactory.CriarVendaHubService();
				var alteracao = DeliveryModels.AtualizacaoStatusParam
					.Criar("S", TiposOperacao.Normal, Consumer.ServiceAbstractions.Services.All.OrigemOperacao.SmartDelivery);
				alteracao.CodigoUsuario = codigoUsuario;
				// ReplicarNoGrupo is false because this loop already goes through every order of
				// the route; the orders that are left are updated one at a time.
				alteracao.ReplicarNoGrupo = false;

				foreach (var pedido in pedidosDoGrupo)
				{
					var resposta = vendaHubSrv.AtualizarStatus(pedido.CODIGO, alteracao);
					// There is no rollback: orders updated before the failure stay as S, and the
					// message lists them.
					if (!resposta.Success)
					{
						// Pedidos despachados antes do erro ficam preservados e são informados na mensagem.
						var jaDespachados = response.dispatchedOrders.Count > 0
							? "Os pedidos " + string.Join(", ", response.dispatchedOrders.Select(c => "#" + c)) + " já saíram para entrega. "
							: string.Empty;
						throw new Exception($"{jaDespachados}Não foi possível despachar o pedido #{pedido.CODIGO}: {resposta.ErrorMessage}");
					}

					response.dispatchedOrders.Add(pedido.CODIGO);
				}

				var observacaoNaoProntos = response.notReadyOrders.Count > 0
					? "; despachados sem estar prontos, com confirmação do operador: " + string.Join(", ", response.notReadyOrders.Select(p => $"#{p.orderId} ({p.orderStatus})"))
					: string.Empty;
				this.Logger?.WriteInfo($"Rota {groupId} saiu para entrega pelo Smart Delivery v2: pedidos {string.Join(", ", response.dispatchedOrders)}{observacaoNaoProntos}", codigoUsuario.ToString());

				return new SingleResponse<SdDespachoRotaResponse>(response);
			}
			catch (Exception error)
			{
				this.Logger?.WriteException(error);
				return new SingleResponse<SdDespachoRotaResponse>(error);
			}
		}

		// Varredura de fundo: agrupa automaticamente os pedidos cuja janela de espera
		// expirou e que ainda não foram agrupados a uma rota.
		//
		// Falhas individuais são registradas no log e retornadas no agregado.
		public async Task<ExecutionResponse> AgruparPedidosExpirados(CancellationToken ct = default)
		{
			var response = new ExecutionResponse(false);
			try
			{
				var settingsSrv = new SdConfigurarV2Service(null, this.Db);
				var settings = settingsSrv.ObterConfiguracoes();

				if (!settings.Success)
				{
					throw new Exception(SmartDeliveryServiceRes.ImpossivelObterConfiguracoesSmartDelivery);
				}

				// Com "Agrupar somente pedidos prontos" ligado, a varredura não agrupa nada.
				if (settings.Model.AgruparSomenteProntos)
				{
					response.Success = true;
					return response;
				}

				// IDs capturados antes do loop, pois agrupar altera o estado dos pedidos.
				var dateTimeExpirado = DateTime.Now.AddMinutes(-1 * settings.Model.TempoLimiteEmMinutos);
				var codigosExpirados = this.ListarPedidos("I", "P", "A")
					.Where(p => p.PEDIDOGRUPOENTREGA == null && p.DATAABERTURA < dateTimeExpirado)
					.Select(p => p.CODIGO)
					.ToList();

				var falhas = new List<string>();
				// Each order is grouped on its own; one failure is collected and the loop goes on
				// with the next order.
				foreach (var orderId in codigosExpirados)
				{
					var agrupamento = await this.AgruparPedidoAutomaticamente(orderId, ct);
					if (!agrupamento.Success)
					{
						this.Logger?.WriteError($"Agrupamento automático do pedido {orderId} falhou: {agrupamento.ErrorMessage}");
						falhas.Add($"{orderId}: {agrupamento.ErrorMessage}");
					}
				}

				if (falhas.Count > 0)
				{
					response.Success = false;
					response.ErrorMessage = "Agrupamento automático falhou para o(s) pedido(s) " + string.Join("; ", falhas);
					return response;
				}

				response.Success = true;
			}
			catch (Exception ex)
			{
				response.Success = false;
				response.ErrorMessage = ex.GetInnerMostExceptionMessage();
			}

			return response;
		}

		// Grupos de entrega que têm pelo menos um pedido em produção (P), para a tela de
		// impressão; o detalhe traz todos os pedidos ativos do grupo.
		public async Task<ListResponse<SdGroupResponse>> ListarGruposComPedidosComItemParaImpressao(CancellationToken ct = default)
		{
			var response = new ListResponse<SdGroupResponse>();
			try
			{
				// A group shows up here only if at least one of its orders is in P; Distinct
				// removes the same group coming from several of its orders.
				var gruposQuery = ListarPedidos("P")
					.Where(p => p.PEDIDOGRUPOENTREGA != null)
					.Select(p => p.PEDIDOGRUPOENTREGA.GRUPOENTREGA)
					.Distinct();

				response.Model = await ConvertFromListAsync(gruposQuery, false, ct);
				response.Success = true;
			}
			catch (Exception error)
			{
				response.Success = false;
				response.ErrorMessage = error.GetInnerMostExceptionMessage();
			}
			return response;
		}

		private async Task<SdGroupResponse> ConvertFromAsync(GRUPOENTREGA grupoDb, bool incluirRota, CancellationToken ct)
		{
			var resultado = new SdGroupResponse{
				groupId = grupoDb.CODIGO,
				groupCreatedAt = grupoDb.DATAINSERT,
				groupCreatedBy = grupoDb.USUARIOS?.CONTATOS.PrimeiroNome,
			};

			// Pedidos removidos (DATADELETE != null), sem delivery ou sem endereço estruturado
			// ficam fora do grupo.
			var itensOrdenados = grupoDb.PEDIDOGRUPOENTREGA
				.Where(r => r.PEDIDOS.DATADELETE == null &&
					r.PEDIDOS.DELIVERY != null &&
					r.PEDIDOS.DELIVERY.ENDERECODB != null)
				.OrderBy(r => r.SEQUENCIA)
				.ToList();

			// Entregador da corrida — tomado do primeiro item do grupo.
			var entregadorDb = itensOrdenados.FirstOrDefault()?.PEDIDOS?.CONTATOSCOLABORADOR;
			resultado.groupDeliveryManName = entregadorDb?.NOME;
			resultado.groupDeliveryManPhone = entregadorDb?.FONEPRINCIPAL;

			resultado.items = itensOrdenados
				.Select(r => ConvertFrom(r))
				.ToList();

			// Status representativo do grupo: o menos avançado entre os pedidos exibidos.
			resultado.groupStatus = resultado.items
				.Select(i => i.orderStatus)
				.Where(s => !string.IsNullOrEmpty(s))
				.OrderBy(s => SmartDeliveryV2Service.EstagioStatus(s))
				.FirstOrDefault();

			if (incluirRota)
			{
				await PreencherRotaGoogleAsync(resultado, itensOrdenados, ct);
			}

			return resultado;
		}

		// Monta os grupos do IQueryable<GRUPOENTREGA>, materializando a consulta de forma assíncrona.
		private async Task<List<SdGroupResponse>> ConvertFromListAsync(IQueryable<GRUPOENTREGA> grupoDbList, bool incluirRota = true, CancellationToken ct = default)
		{
			var list = new List<SdGroupResponse>();
			foreach (var grupoDb in await grupoDbList.ToListAsync(ct))
			{
				list.Add(await ConvertFromAsync(grupoDb, incluirRota, ct));
			}
			return list;
		}

		private SdGroupItemResponse ConvertFrom(PEDIDOGRUPOENTREGA itemGrupoDb)
		{
			var pedido = itemGrupoDb.PEDIDOS;
			var resultado = new SdGroupItemResponse();

			resultado.orderId = pedido.CODIGO;
			resultado.sequence = itemGrupoDb.SEQUENCIA;

			resultado.orderStatus = pedido.DELIVERY.STATUS;
			resultado.orderCreatedDateTime = pedido.DATAABERTURA;
			resultado.orderPreparationDateTime = pedido.DELIVERY.PREPAROINICIADOEM;
			resultado.orderPreparationLimitDateTime = pedido.DELIVERY.PREPAROPREVISTOEM;
			resultado.orderDispatchDateTime = pedido.DELIVERY.SAIUENTREGAEM;
			resultado.orderDispatchLimitDateTime = null;
			resultado.orderDeliveryDateTime = pedido.DELIVERY.ENTREGUEEM;
			resultado.orderDeliveryLimitDateTime = pedido.DELIVERY.ENTREGAPREVISTAEM;
			resultado.orderDeliveryAddress = string.Concat(pedido.DELIVERY.ENDERECO, ", ", pedido.DELIVERY.NUMERO, ", ", pedido.DELIVERY.BAIRRO);
			resultado.orderCustomerName = pedido.CONTATOS?.NOME;
			resultado.orderOrigin = pedido.PEDIDOORIGEM?.DESCRICAO;

			var endereco = pedido.DELIVERY.ENDERECODB;
			// A missing coordinate is sent as 0.
			resultado.lat = endereco.LAT.GetValueOrDefault();
			resultado.lng = endereco.LON.GetValueOrDefault();

			return resultado;
		}
	}
}
