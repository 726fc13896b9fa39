/*
 * Changes, duplicates and removes items of an order inside one database unit per call, opened with
 * UnitUtils.Create and disconnected in each public method's finally block. Every public method
 * first runs VerificarEdicaoItemInternal to check that the item and its order may be edited and to
 * get the order and payment codes. Quantity changes and edits replace the item: the old one is
 * deleted, a new one is added from a structure model, and the item's payment is moved to the new
 * item or deleted. Totals, the send queue and optional notifications are then updated for the
 * order. Failures become responses rather than thrown exceptions.
 */
using Consumer.Services.Extensoes;
using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Common.Extensions;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.Utils.Extensions.Responses;
using Consumer.Utils.Extensions.Logging;
namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
	{
		#region Private

		/// <summary>
		/// Runs the checks in a fixed order: the item-level edit check, a lookup of the row, the
		/// delivery status of its order, then order-level validation. It returns the order code and
		/// the item's optional payment code, which the callers use for recalculation and for
		/// handling the payment.
		/// </summary>
		private InfoEdicaoItem VerificarEdicaoItemInternal(IUnitOptions options, int codPedidoItem)
		{
			InfoEdicaoItem res = new InfoEdicaoItem();

			var pedidoService = Factory.CriarPedidoService(options);
			// This check runs before the row lookup, so it is not the row lookup that rejects an
			// unknown code first.
			Factory.CriarItemPedidoService(options).VerificarEdicao(codPedidoItem).ThrowWhenFalse();

			var item = options.Unit.PedidoItem.Find(codPedidoItem);

			// A missing row raises a RuleValidationException whose message holds the requested
			// code; the public methods catch it in their general catch block.
			if (item == null)
			{
				throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codPedidoItem));
			}

			// The row's CODIGOPEDIDO is read with .Value, so the row is expected to belong to an
			// order.
			pedidoService.VerificarStatusDelivery(item.CODIGOPEDIDO.Value).ThrowWhenFalse();

			res.CodigoPedido = item.CODIGOPEDIDO.Value;
			res.CodigoPagamento = item.CODIGOPAGAMENTO;

			// The order-level validation is built with true as its constructor argument.
			ValidarEdicaoPedidoParam validarEdicaoParam = new ValidarEdicaoPedidoParam(true);
			pedidoService.ValidarEdicao(res.CodigoPedido, validarEdicaoParam).ThrowWhenFalse();

			return res;
		}

		/// <summary>
		/// Deletes the payment with the admin user code and reason used for the item change, so
		/// both appear on the deletion.
		/// </summary>
		private void ExcluirPagamentoInternal(IUnitOptions options, int codPagamento, int codUsuarioAdmin, string motivo)
		{
			ExclusaoPagamentoParam exclusaoParam = new ExclusaoPagamentoParam(codUsuarioAdmin, motivo);

			Factory.CriarPagamentoService(options).Excluir(codPagamento, exclusaoParam).ThrowWhenFalse();
		}

		/// <summary>
		/// Moves the payment from the old item code to the replacement item code.
		/// </summary>
		private void TransferirPagamentoInternal(IUnitOptions options, int codPedidoItem, int codNovoItem, int codPagamento)
		{
			TransferenciaPagamentoParam transferenciaParam = new TransferenciaPagamentoParam(codPedidoItem, codNovoItem, codPagamento);

			Factory.CriarItemPedidoService(options).TransferirPagamento(transferenciaParam).ThrowWhenFalse();
		}

		#endregion

		#region IVendaHubService

		/// <summary>
		/// The quantity is not changed in place: the item is deleted and a copy of its structure
		/// with the new quantity is added. The method returns the code of the new item.
		/// </summary>
		public SingleResponse<int> AlterarQuantidadeItem(int codPedidoItem, VendaAlteracaoQuantidadeItemParam param)
		{
			IUnitOptions options = null;

			try
			{
				options = UnitUtils.Create(Logger, DbSettings);

				var pedidoService = Factory.CriarPedidoService(options);
				var itemPedidoService = Factory.CriarItemPedidoService(options);
				var comumPedidoService = Factory.CriarComumPedidoService(options);

				// Runs before any transaction starts, so a rejected item leaves nothing to roll
				// back.
				var infoEdicao = VerificarEdicaoItemInternal(options, codPedidoItem);

				var estruturaResponse = itemPedidoService.SelecionarItemEstruturaModel(codPedidoItem);
				estruturaResponse.ThrowWhenFalse();

				ItemEstruturaModel estrutura = estruturaResponse.Model;

				// The old quantity is read before the structure is changed, so the reason text can
				// show both values.
				var quantAtual = estrutura.Principal.Item.Quantidade;

				estrutura.Principal.Item.Quantidade = param.NovaQuantidade;
				estrutura.Principal.Item.OrigemEnum = param.Origem;

				// For example, a change from 2 to 5 gives "Alteração da quantidade do item: 2 ->
				// 5". The same text is used for the item deletion and for the payment deletion.
				var motivo = string.Format("Alteração da quantidade do item: {0} -> {1}", quantAtual, param.NovaQuantidade);

				string unitTransaction = null;
				var isSuccess = false;
				int novoCodigo;

				// isSuccess becomes true only after the last step in this block. Any exception
				// before that rolls back the deletion and the insert together, then reaches the
				// outer catch blocks.
				try
				{
					unitTransaction = options.Unit.StartTransaction();

					var remove = param.MapObject<ExclusaoItemParam>();
					remove.Motivo = motivo;
					itemPedidoService.Excluir(codPedidoItem, remove).ThrowWhenFalse();

					var insert = param.MapObject<NovoItemParam>();
					// Only the first new code is kept. If no code comes back, FirstOrDefault gives
					// 0, and 0 is then used for the payment transfer and the origin link.
					novoCodigo = AdicionarItemInternal(options, infoEdicao.CodigoPedido, insert, estrutura).FirstOrDefault();

					// An item without a payment code skips payment handling completely.
					if (infoEdicao.CodigoPagamento.HasValue)
					{
						if (param.TransferirPagamento)
						{
							TransferirPagamentoInternal(options, codPedidoItem, novoCodigo, infoEdicao.CodigoPagamento.Value);
						}
						else
						{
							ExcluirPagamentoInternal(options, infoEdicao.CodigoPagamento.Value,param.CodigoUsuarioAdmin, motivo);
						}
					}

					// Links the new item to the deleted one as its origin.
					itemPedidoService.AtribuirItemOrigem(novoCodigo, codPedidoItem).ThrowWhenFalse();

					isSuccess = true;
				}
				finally
				{
					// The transaction stays null if StartTransaction threw, so neither commit nor
					// rollback is tried in that case.
					if (unitTransaction != null)
					{
						if (isSuccess)
						{
							options.Unit.CommitTransaction(unitTransaction);
						}
						else
						{
							options.Unit.RollbackTransaction(unitTransaction);
						}

						unitTransaction = null;
					}
				}

				// These steps run after the commit. A failure here returns an error, but the item
				// replacement stays saved.
				pedidoService.AtualizarValores(infoEdicao.CodigoPedido).ThrowWhenFalse();

				comumPedidoService.GerenciarFilaEnvio(infoEdicao.CodigoPedido).ThrowWhenFalse();

				if (param.InserirMensagemNotificacao)
				{
					MensagemNotificacaoParam msgParam = param.CriarMensagemNotificacao(AlteracoesPedido.ItensDoPedido);
					comumPedidoService.CriarMensagemNotificacao(infoEdicao.CodigoPedido, msgParam).ThrowWhenFalse();
				}

				return new SingleResponse<int>() { Model = novoCodigo };
			}
			catch (ResponseException e)
			{
				// A ResponseException already carries a response, which is logged and converted to
				// the return type; any other exception is wrapped.
				Logger?.WriteResponse(e.Response);

				return e.Response.ToSingleResponse<int>();
			}
			catch (Exception e)
			{
				Logger?.WriteException(e);

				return new SingleResponse<int>(e);
			}
			finally
			{
				// options is null only if UnitUtils.Create threw, and then there is no connection
				// to close.
				if (options != null)
				{
					options.Disconnect();
				}
			}
		}

		/// <summary>
		/// Same flow as AlterarQuantidadeItem, except that the new quantity is the current one plus
		/// or minus one, and the result also holds a comparison of the edited item.
		/// </summary>
		public SingleResponse<AlteracaoQuantidadeItemResult> AlterarQuantidadeItemDelta(int codPedidoItem, bool aumentar, VendaAlteracaoQuantidadeItemParam param)
		{
			IUnitOptions options = null;

			try
			{
				options = UnitUtils.Create(Logger, DbSettings);

				var pedidoService = Factory.CriarPedidoService(options);
				var itemPedidoService = Factory.CriarItemPedidoService(options);
				var comumPedidoService = Factory.CriarComumPedidoService(options);

				var infoEdicao = VerificarEdicaoItemInternal(options, codPedidoItem);

				var estruturaResponse = itemPedidoService.SelecionarItemEstruturaModel(codPedidoItem);
				estruturaResponse.ThrowWhenFalse();

				ItemEstruturaModel estrutura = estruturaResponse.Model;

				var quantAtual = estrutura.Principal.Item.Quantidade;

				// The computed value is written back into the caller's param. For example, 3 gives
				// 4 when aumentar is true and 2 when it is false. No lower bound is checked here,
				// so 1 decremented gives 0.
				param.NovaQuantidade = aumentar ? quantAtual + 1 : quantAtual - 1;

				estrutura.Principal.Item.Quantidade = param.NovaQuantidade;
				estrutura.Principal.Item.OrigemEnum = param.Origem;

				var motivo = string.Format("Alteração da quantidade do item: {0} -> {1}", quantAtual, param.NovaQuantidade);

				string unitTransaction = null;
				var isSuccess = false;
				int novoCodigo;

				try
				{
					unitTransaction = options.Unit.StartTransaction();

					var remove = param.MapObject<ExclusaoItemParam>();
					remove.Motivo = motivo;
					itemPedidoService.Excluir(codPedidoItem, remove).ThrowWhenFalse();

					var insert = param.MapObject<NovoItemParam>();
					// As in AlterarQuantidadeItem, an empty result gives 0 as the new code.
					novoCodigo = AdicionarItemInternal(options, infoEdicao.CodigoPedido, insert, estrutura).FirstOrDefault();

					if (infoEdicao.CodigoPagamento.HasValue)
					{
						if (param.TransferirPagamento)
						{
							TransferirPagamentoInternal(options, codPedidoItem, novoCodigo, infoEdicao.CodigoPagamento.Value);
						}
						else
						{
							ExcluirPagamentoInternal(options, infoEdicao.CodigoPagamento.Value, param.CodigoUsuarioAdmin, motivo);
						}
					}

					itemPedidoService.AtribuirItemOrigem(novoCodigo, codPedidoItem).ThrowWhenFalse();

					isSuccess = true;
				}
				finally
				{
					if (unitTransaction != null)
					{
						if (isSuccess)
						{
							options.Unit.CommitTransaction(unitTransaction);
						}
						else
						{
							options.Unit.RollbackTransaction(unitTransaction);
						}

						unitTransaction = null;
					}
				}

				// These steps run after the commit, so their failure does not undo the
				// replacement.
				pedidoService.AtualizarValores(infoEdicao.CodigoPedido).ThrowWhenFalse();

				comumPedidoService.GerenciarFilaEnvio(infoEdicao.CodigoPedido).ThrowWhenFalse();

				if (param.InserirMensagemNotificacao)
				{
					MensagemNotificacaoParam msgParam = param.CriarMensagemNotificacao(AlteracoesPedido.ItensDoPedido);
					comumPedidoService.CriarMensagemNotificacao(infoEdicao.CodigoPedido, msgParam).ThrowWhenFalse();
				}

				// The comparison is requested with the old item code after the commit and after
				// the notification.
				var compareResponse = itemPedidoService.CompararItemEditado(codPedidoItem);
				compareResponse.ThrowWhenFalse();

				return new SingleResponse<AlteracaoQuantidadeItemResult>(new AlteracaoQuantidadeItemResult()
				{
					NovoCodigo = novoCodigo,
					Comparacao = compareResponse.Model
				});
			}
			catch (ResponseException e)
			{
				Logger?.WriteResponse(e.Response);

				return e.Response.ToSingleResponse<AlteracaoQuantidadeItemResult>();
			}
			catch (Exception e)
			{
				Logger?.WriteException(e);

				return new SingleResponse<AlteracaoQuantidadeItemResult>(e);
			}
			finally
			{
				if (options != null)
				{
					options.Disconnect();
				}
			}
		}

		/// <summary>
		/// Adds one item for each given structure. When Duplicar is false, the original item is
		/// first deleted and its payment and origin are moved to the first new item. When it is
		/// true, the original stays and the new items are extra copies.
		/// </summary>
		public SingleResponse<int> EditarItem(int codPedidoItem, VendaEdicaoItemParam param, IEnumerable<ItemEstruturaModel> estruturas)
		{
			SingleResponse<int> res = null;
			// Holds the first non-zero code returned by the inserts. It stays 0 if estruturas is
			// empty, and the transaction still commits in that case.
			int novoCodigo = 0;
			IUnitOptions options = null;

			try
			{
				options = UnitUtils.Create(Logger, DbSettings);

				var pedidoService = Factory.CriarPedidoService(options);
				var itemPedidoService = Factory.CriarItemPedidoService(options);
				var comumPedidoService = Factory.CriarComumPedidoService(options);

				var infoEdicao = VerificarEdicaoItemInternal(options, codPedidoItem);

				string unitTransaction = null;
				string motivo;
				var isSuccess = false;

				try
				{
					unitTransaction = options.Unit.StartTransaction();

					// The reason text depends on the mode and feeds only the payment deletion in
					// edit mode.
					if (!param.Duplicar)
					{
						motivo = string.Format("Alteração do item: {0}", codPedidoItem);

						var removeParam = param.MapObject<ExclusaoItemParam>();
						removeParam.Motivo = motivo;
						// Clearing DevolucaoEstoque keeps the deletion from carrying any
						// stock-return setting that was mapped from param.
						removeParam.DevolucaoEstoque = null;

						itemPedidoService.Excluir(codPedidoItem, removeParam).ThrowWhenFalse();
					}
					else
					{
						motivo = string.Format("Duplicação do item: {0}", codPedidoItem);

						// A collaborator code is applied to the structures only when duplicating
						// and only when it is positive.
						if (param.CodigoColaborador != null && param.CodigoColaborador > 0)
						{
							estruturas = AtribuirColaboradorEstrutura(estruturas, param.CodigoColaborador);
						}
					}

					var insert = param.MapObject<NovoItemParam>();

					var primeiro = true;

					// Each structure is added with the same mapped insert parameters. For example,
					// three structures mean three insert calls.
					foreach (var estrutura in estruturas)
					{
						var novosCodigos = AdicionarItemInternal(options, infoEdicao.CodigoPedido, insert, estrutura);

						// The code is taken from the first insert that returns one. If the first
						// returns nothing, a later insert can set it.
						if (novoCodigo == 0)
						{
							novoCodigo = novosCodigos.FirstOrDefault();
						}

						// Payment and origin handling runs once, on the first pass, and only in
						// edit mode. If that pass returned no code, novoCodigo is still 0 at this
						// point.
						if (!param.Duplicar)
						{
							if (primeiro)
							{
								if (infoEdicao.CodigoPagamento.HasValue)
								{
									if (param.TransferirPagamento)
									{
										TransferirPagamentoInternal(options, codPedidoItem, novoCodigo, infoEdicao.CodigoPagamento.Value);
									}
									else
									{
										ExcluirPagamentoInternal(options, infoEdicao.CodigoPagamento.Value, param.CodigoUsuarioAdmin, motivo);
									}
								}

								itemPedidoService.AtribuirItemOrigem(novoCodigo, codPedidoItem).ThrowWhenFalse();
							}
						}

						primeiro = false;
					}

					isSuccess = true;
				}
				finally
				{
					if (unitTransaction != null)
					{
						if (isSuccess)
						{
							options.Unit.CommitTransaction(unitTransaction);
						}
						else
						{
							options.Unit.RollbackTransaction(unitTransaction);
						}

						unitTransaction = null;
					}
				}

				// These steps run after the commit. A failure returns an error, but the inserted
				// items stay.
				pedidoService.AtualizarValores(infoEdicao.CodigoPedido).ThrowWhenFalse();

				comumPedidoService.GerenciarFilaEnvio(infoEdicao.CodigoPedido).ThrowWhenFalse();

				// Monitor data is copied only when the original was replaced, from the old code to
				// the first new one.
				if (!param.Duplicar)
				{
					itemPedidoService.CopiarDadosMonitor(codPedidoItem, novoCodigo).ThrowWhenFalse();
				}

				if (param.InserirMensagemNotificacao)
				{
					MensagemNotificacaoParam msgParam = param.CriarMensagemNotificacao(AlteracoesPedido.ItensDoPedido);
					comumPedidoService.CriarMensagemNotificacao(infoEdicao.CodigoPedido, msgParam).ThrowWhenFalse();
				}

				// Success is set explicitly on this response.
				res = new SingleResponse<int>() { Model = novoCodigo, Success = true };
			}
			catch (ResponseException e)
			{
				Logger?.WriteResponse(e.Response);

				res = e.Response.ToSingleResponse<int>();
			}
			catch (Exception e)
			{
				Logger?.WriteException(e);

				res = new SingleResponse<int>(e);
			}
			finally
			{
				if (options != null)
				{
					options.Disconnect();
				}
			}

			return res;
		}

		/// <summary>
		/// Unlike the other methods, the transaction here covers every step, including
		/// recalculation and notification. It is committed in the finally block only when res
		/// reports success.
		/// </summary>
		public IExecutionResponse ExcluirItem(int codPedidoItem, VendaExclusaoItemParam param)
		{
			IExecutionResponse res = null;
			string unitTransaction = null;
			IUnitOptions options = null;

			try
			{
				options = UnitUtils.Create(Logger, DbSettings);

				var pedidoService = Factory.CriarPedidoService(options);
				var itemPedidoService = Factory.CriarItemPedidoService(options);
				var fidelidadeService = Factory.CriarFidelidadeService(options);
				var comumPedidoService = Factory.CriarComumPedidoService(options);

				var infoEdicao = VerificarEdicaoItemInternal(options, codPedidoItem);

				// The edit check runs before the transaction, so a rejected item opens no
				// transaction.
				unitTransaction = options.Unit.StartTransaction();

				var removeParam = param.MapObject<ExclusaoItemParam>();
				itemPedidoService.Excluir(codPedidoItem, removeParam).ThrowWhenFalse();
				
				// The payment is always deleted when present, with the caller's reason; this
				// method has no transfer option.
				if (infoEdicao.CodigoPagamento.HasValue)
				{
					ExcluirPagamentoInternal(options, infoEdicao.CodigoPagamento.Value, param.CodigoUsuarioAdmin, param.Motivo);
				}

				// The reversal config carries the admin user and reason and allows debit reversal.
				EstornoExtratoParam estConfig = new EstornoExtratoParam();
				estConfig.CodigoUsuario = param.CodigoUsuarioAdmin;
				estConfig.Motivo = param.Motivo;
				estConfig.PermiteEstornoDebito = true;

				// Reverses any loyalty redemption on the deleted item, keyed by its old code.
				fidelidadeService.EstornarResgateItemCancelado(codPedidoItem, estConfig).ThrowWhenFalse();

				pedidoService.AtualizarValores(infoEdicao.CodigoPedido).ThrowWhenFalse();

				// The send queue is managed only when InserirMensagem is set, unlike the other
				// methods, which always manage it.
				if (param.InserirMensagem)
				{
					comumPedidoService.GerenciarFilaEnvio(infoEdicao.CodigoPedido).ThrowWhenFalse();
				}

				if (param.InserirMensagemNotificacao)
				{
					MensagemNotificacaoParam msgParam = param.CriarMensagemNotificacao(AlteracoesPedido.ItensDoPedido);
					comumPedidoService.CriarMensagemNotificacao(infoEdicao.CodigoPedido, msgParam).ThrowWhenFalse();
				}

				// res is assigned only here or in a catch block. Any exception therefore leaves a
				// failed response, and the transaction is rolled back.
				res = new ExecutionResponse();
			}
			catch (ResponseException e)
			{
				Logger?.WriteResponse(e.Response);

				// The error response is returned as a SingleResponse<int>, which serves as the
				// IExecutionResponse.
				res = e.Response.ToSingleResponse<int>();
			}
			catch (Exception e)
			{
				Logger?.WriteException(e);

				res = new SingleResponse<int>(e);
			}
			finally
			{
				// The commit or rollback happens here, after res is set, and before Disconnect.
				if (unitTransaction != null)
				{
					if (res != null && res.Success)
					{
						options.Unit.CommitTransaction(unitTransaction);
					}
					else
					{
						options.Unit.RollbackTransaction(unitTransaction);
					}
				}

				if (options != null)
				{
					options.Disconnect();
				}
			}

			return res;
		}

		#endregion
	}
}
