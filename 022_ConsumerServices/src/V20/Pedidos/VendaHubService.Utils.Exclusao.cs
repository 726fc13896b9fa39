/*
 * Order operations on the hub service that delete an empty order, recalculate item and order
 * values, and send change notifications. Each public method opens its own unit with
 * UnitUtils.Create, builds the services it needs from Factory on that unit, and disconnects the
 * unit in finally. Writes run inside a transaction identified by the guid from StartTransaction,
 * and finally commits it only when the final response succeeded, otherwise rolling it back. Errors
 * are not thrown to callers: a ResponseException returns its own response and other exceptions are
 * wrapped in a failed response. Deleting an empty order runs validation, then the transactional
 * deletion, then the cancellation queue and an optional notification.
 */
using Consumer.Services.Extensoes;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Pedidos;
using PedidoModels = Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using CALVONO.Consumer.Data.Enumeradores;
using Consumer.Services.Infra;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using System;
using static Consumer.Resources.App.Forms.Pedidos.EntregaRes;
using static Consumer.ServiceAbstractions.Services.Pedidos.IComumPedidoService;
using Consumer.ServiceAbstractions.Services.Financas;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Data;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Resources.App.Forms;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService,
        IVendaHubService
    {
        #region Pedido vazio
        /// <summary>
        /// Checks whether the order still has items and, if not, whether it has an active payment;
        /// with an active payment the user must hold the ExcluirPedido permission or be an admin,
        /// and a denial reaches the caller as a failed response through the catch blocks.
        /// </summary>
        private SingleResponse<ExclusaoPedidoSemItemModel> ValidarExclusaoPedidoSemItensInternal(IUnitOptions options, int codPedido, int codUsuario)
        {
            try
            {
                var acessoService = Factory.CriarAcessoService(options);
                var model = new ExclusaoPedidoSemItemModel();

                // When items exist the method stops here with PossuiItens set, skipping the
                // payment and permission checks.
                if (options.Unit.PedidoItem.VerificarItensLancados(codPedido))
                {
                    model.PossuiItens = true;
                    return new SingleResponse<ExclusaoPedidoSemItemModel>(model);
                }

                model.PossuiItens = false;

                if (options.Unit.Pagamento.VerificarPagamentoAtivo(codPedido))
                {
                    model.RequerConfirmacaoPagamento = true;

                    acessoService.VerificarPermissaoOuAdmin(codUsuario, Permissoes.ExcluirPedido).ThrowWhenFalse();
                }

                model.RequerConfirmacaoPagamento = false;

                return new SingleResponse<ExclusaoPedidoSemItemModel>(model);
            }
            catch (RuleValidationException ex)
            {
                // Rule violations are logged as info rather than as exceptions, and only their
                // message goes into the failed response.
                Logger?.WriteInfo(ex.Message);
                return new SingleResponse<ExclusaoPedidoSemItemModel>(false, ex.Message);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ExclusaoPedidoSemItemModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ExclusaoPedidoSemItemModel>(ex);
            }
        }

        /// <summary>
        /// Deletes every active payment of the order and then the order itself inside one
        /// transaction, so a failure on any payment or on the order rolls back the payments already
        /// deleted.
        /// </summary>
        private IExecutionResponse ExcluirPedidoSemItensInternal(IUnitOptions options, int codPedido, ExcluirPedidoSemItensParam param, string motivo)
        {
            IExecutionResponse response = null;
            string guid = null;

            try
            {
                var pedidoService = Factory.CriarPedidoService(options);
                var pagamentoService = Factory.CriarPagamentoService(options);
                // Payments are read before the transaction starts; only the deletions run inside
                // it.
                var pagamentos = options.Unit.Pagamento.ListarPedido(codPedido, apenasAtivos: true);

                guid = options.Unit.StartTransaction();

                foreach (var pagamento in pagamentos)
                {
                    pagamentoService.Excluir(pagamento.CODIGO, param.ExcluirPagamentoParam)
                        .ThrowWhenFalse();
                }

                var excParam = new PedidoModels.ExclusaoPedidoParam
                {
                    CodigoUsuario = param.CodigoUsuario,
                    Motivo = motivo
                };

                pedidoService.Excluir(codPedido, excParam).ThrowWhenFalse();

                response = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                response = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                // guid stays null when StartTransaction was not reached, so nothing is committed
                // or rolled back; a null response is treated as a failure.
                if (guid != null)
                {
                    if ((response != null) && response.Success)
                    {
                        options.Unit.CommitTransaction(guid);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(guid);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Validates, deletes, then queues the cancellation and optionally writes a notification,
        /// all on the same unit created here.
        /// </summary>
        public SingleResponse<bool> ExcluirPedidoSemItens(int codPedido, ExcluirPedidoSemItensParam param)
        {
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var comumPedidoService = Factory.CriarComumPedidoService(options);

                var validarModel = ValidarExclusaoPedidoSemItensInternal(
                    options: options,
                    codPedido: codPedido,
                    codUsuario: param.CodigoUsuario);

                // A failed validation, such as a denied permission, ends here and is returned
                // through the catch blocks.
                validarModel.ThrowWhenFalse();
                var dadosModel = validarModel.Model;

                // An order with items is not an error: the response is built as successful, with
                // false where the deletion path at the end passes true, and nothing is deleted.
                if (dadosModel.PossuiItens)
                {
                    return new SingleResponse<bool>(true, "Pedido possui itens.", false);
                }

                if (!dadosModel.PermiteExcluir)
                {
                    throw new RuleValidationException("Exclusão não permitida.");
                }

                // The same reason text is passed to the order deletion and to the cancellation
                // queue.
                var motivo = @"Pedido excluído automaticamente: a opção 'Remover automaticamente pedidos sem consumo' estava ativada no momento da exclusão.";

                ExcluirPedidoSemItensInternal(
                    options: options,
                    codPedido: codPedido,
                    param: param,
                    motivo: motivo).ThrowWhenFalse();

                // Runs after the internal method has already committed its transaction, so a
                // failure here or in the notification returns an error while the deletion stays in
                // place.
                comumPedidoService.GerenciarFilaCancelamentoPedido(codPedido, motivo).ThrowWhenFalse();

                if (param.InserirMensagemNotificacao)
                {
                    var mensagemModel = param.CriarMensagemNotificacao(AlteracoesPedido.Canceled);
                    comumPedidoService.CriarMensagemNotificacao(codPedido, mensagemModel).ThrowWhenFalse();
                }

                return new SingleResponse<bool>(true, PedidosDeliveryRes.PedidoVazioExcluidoAutomaticamente, true);
            }
            catch (ResponseException ex)
            {
                // No logging here: ValidarExclusaoPedidoSemItensInternal and
                // ExcluirPedidoSemItensInternal log their own failures before returning them.
                return ex.Response.ToSingleResponse<bool>();
            }
            catch (Exception ex)
            {
                return new SingleResponse<bool>(ex);
            }
            finally
            {
                if (options != null)
                {
                    options.Disconnect();
                }
            }
        }
        #endregion

        /// <summary>
        /// Recalculates one item and then the totals of its order in one transaction; the order
        /// code comes from the item record, and if recalculation is ignored for that order nothing
        /// changes and success is returned.
        /// </summary>
        public IExecutionResponse AtualizarValorItem(int codPedidoItem)
        {
            IExecutionResponse response = null;
            string guid = null;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(options);
                var itemService = Factory.CriarItemPedidoService(options);

                var item = options.Unit.PedidoItem.Find(codPedidoItem);
                var codPedido = (int)item.CODIGOPEDIDO;

                // The early return still passes through finally, which disconnects the unit; no
                // transaction exists yet, so none is closed.
                if (VerificarRecalculoIgnoradoInternal(options, codPedido))
                {
                    return new ExecutionResponse();
                }

                guid = options.Unit.StartTransaction();

                itemService.RecalcularItem(codPedidoItem).ThrowWhenFalse();

                // The order update's response decides commit or rollback, so a failed total update
                // also discards the item recalculation.
                response = pedidoService.AtualizarValores(codPedido);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                response = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                if (guid != null)
                {

                    if ((response != null) && response.Success)
                    {
                        options.Unit.CommitTransaction(guid);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(guid);
                    }
                }

                if (options != null)
                {
                    options.Disconnect();
                }
            }

            return response;
        }

        /// <summary>
        /// Recalculates an order's values as directed by param: optional edit validation, an
        /// optional transaction of its own, an optional item recalculation whose kind is chosen by
        /// TipoCalculo, the order totals, an optional notification and an optional timing log.
        /// </summary>
        public IExecutionResponse AtualizarValores(int codPedido, AtualizacaoValorParam param)
        {
            IExecutionResponse response = null;
            string guid = null;
            // Stays at the undefined code when items are not recalculated, and otherwise names the
            // branch taken, for the timing log.
            var descExecucaoItens = Siglas.NaoDefinido;
            IUnitOptions options = null;

            try
            {
                var start = DateTime.Now;

                options = UnitUtils.Create(Logger, DbSettings);

                var pedidoService = Factory.CriarPedidoService(options);
                var itemService = Factory.CriarItemPedidoService(options);
                var comumPedidoService = Factory.CriarComumPedidoService(options);

                if (param.ValidarEdicao)
                {
                    var model = new PedidoModels.ValidarEdicaoPedidoParam(false);
                    response = pedidoService.ValidarEdicao(codPedido, model);
                    response.ThrowWhenFalse();
                }

                if (VerificarRecalculoIgnoradoInternal(options, codPedido))
                {
                    return new ExecutionResponse();
                }

                // Without IniciarTransacao guid stays null, so this method neither commits nor
                // rolls back.
                if (param.IniciarTransacao)
                {
                    guid = options.Unit.StartTransaction();
                }

                if (param.CalculoItens.Calcular)
                {
                    if (param.CalculoItens.TipoCalculo == TiposCalculoItem.TotalNulo)
                    {
                        descExecucaoItens = "TotalNulo";

                        response = itemService.RecalcularItensTotalNulo(codPedido);
                    }
                    else
                    {
                        if (param.CalculoItens.TipoCalculo == TiposCalculoItem.PartirDe
                            && param.CalculoItens.InseridosPartirDe.HasValue)
                        {
                            descExecucaoItens = "Tempo";

                            response = itemService.RecalcularItens(codPedido, param.CalculoItens.InseridosPartirDe.Value);
                        }
                        else
                        {
                            descExecucaoItens = "Todos";

                            response = itemService.RecalcularItens(codPedido);
                        }
                    }

                    response.ThrowWhenFalse();
                }

                // This response is not checked here; it is what finally uses to commit or roll
                // back and what the method returns, unless the notification fails after it.
                response = pedidoService.AtualizarValores(codPedido);

                if (param.InserirMensagemNotificacao)
                {
                    var mensagem = param.CriarMensagemNotificacao(AlteracoesPedido.DataOrAmount);
                    var notificacaoResponse = comumPedidoService.CriarMensagemNotificacao(codPedido, mensagem);
                    notificacaoResponse.ThrowWhenFalse();
                }

                if (param.RegistrarLogsInfo)
                {
                    // Elapsed time covers everything since start, including unit creation and
                    // validation, and is logged in whole seconds through Helper.ToInt32.
                    var ts = DateTime.Now - start;

                    Logger?.WriteInfo($"Tempo de processamento do pedido {codPedido}: {Helper.ToInt32(ts.TotalSeconds)} segundos ({descExecucaoItens})");
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                response = ex.Response;
            }
            catch (RuleValidationException ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }
            finally
            {
                // Commit depends on the latest response, so a failure caught above in edit
                // validation, item recalculation or notification leads to rollback.
                if (guid != null)
                {
                    if ((response != null) && response.Success)
                    {
                        options.Unit.CommitTransaction(guid);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(guid);
                    }
                }

                if (options != null)
                {
                    options.Disconnect();
                }
            }

            return response;
        }

        /// <summary>
        /// Creates a notification message for the order on its own unit, with no transaction; any
        /// exception becomes a failed SingleResponse&lt;bool&gt;.
        /// </summary>
        public IExecutionResponse NotificarAlteracao(int codPedido, MensagemNotificacaoParam param)
        {
            IExecutionResponse response;
            IUnitOptions options = null;

            try
            {
                options = UnitUtils.Create(Logger, DbSettings);

                var comumService = Factory.CriarComumPedidoService(options);

                response = comumService.CriarMensagemNotificacao(codPedido, param);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(ex);
            }
            finally
            {
                if (options != null)
                {
                    options.Disconnect();
                }
            }

            return response;
        }
    }
}
