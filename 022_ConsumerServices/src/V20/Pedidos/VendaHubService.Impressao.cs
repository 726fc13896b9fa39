/*
 * Reopens a closed sale inside one database transaction and wraps many single queries and updates
 * on orders, order items and the cashier. Each public method builds its own unit with
 * UnitUtils.Create, gets services from Factory bound to that unit, and disconnects the unit in
 * finally, so nothing is shared between calls. Failures are caught and turned into a failed
 * response instead of escaping to the caller. Only Reabrir and DefinirStatusFechamento start a
 * transaction; both commit when the final response succeeds and roll back otherwise.
 * MarcarItensComoImpressos retries a failed item once on a fresh unit after a short pause.
 */
using Consumer.Services.Extensoes;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal;
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Geral.LogGeralModels;
using Consumer.Services.V20.Financas;
using Consumer.Utils.Extensions.Logging;
using System.Threading.Tasks;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {
        /// <summary>
        /// Checks run first, without a transaction: the reopening rules, then the cashier state,
        /// then the order read. Only then does a transaction open around the writes: tip removal,
        /// account reversal, the reopen itself, delivery status, the log entry and the
        /// notification. A failure at any write rolls back all of them.
        /// </summary>
        public IExecutionResponse Reabrir(int codPedido, ReabrirVendaParam param)
        {
            // Every path sets resp, either in the try or in a catch, so the finally block can read
            // resp.Success without a null check.
            IExecutionResponse resp = null;

            PedidoDto pedido = null;
            var transactionId = default(string);
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var srvPedido = Factory.CriarPedidoService(unitOptions);
                var srvItemPedido = Factory.CriarItemPedidoService(unitOptions);
                var srvPagamentoService = Factory.CriarPagamentoService(unitOptions);
                var srvContaCorrenteService = Factory.CriarContaCorrenteService(unitOptions);
                var srvComumPedido = Factory.CriarComumPedidoService(unitOptions);
                var srvDelivery = Factory.CriarDeliveryService(unitOptions);
                var srvLog = Factory.CriarLogGeralService(unitOptions);

                // ThrowWhenFalse turns a failed response into an exception, so the catch blocks
                // below handle it the same way as any other failure.
                ExecutionResponseExtensions.ThrowWhenFalse(ValidarReaberturaInternal(unitOptions, codPedido));

                // The list holds the payments or cashier records linked to this order. An empty
                // list means no cashier is involved, so the open-cashier check is skipped.
                var caixaPedido = srvPagamentoService.SelecionarCodigosPedido(codPedido, true);
                ExecutionResponseExtensions.ThrowWhenFalse(caixaPedido);

                if (caixaPedido.Model.Count() > 0)
                {
                    var caixaAberto = srvPagamentoService.VerificarCaixaAbertoPedido(codPedido);
                    ExecutionResponseExtensions.ThrowWhenFalse(caixaAberto);
                    // Reopening is blocked when the order's cashier is already closed; the message
                    // text is built from the last cashier the order used.
                    if (!caixaAberto.Model)
                    {
                        throw new RuleValidationException(MontarMensagemCaixaFechadoInternal(srvPagamentoService, codPedido));
                    }
                }

                // The order is read before the transaction opens; its contact and type decide
                // which of the optional steps below run.
                var respPedido = srvPedido.Selecionar(codPedido);
                ExecutionResponseExtensions.ThrowWhenFalse(respPedido);

                pedido = respPedido.Model;

                // From here on transactionId is non-null, and that is what makes the finally block
                // commit or roll back. Failures above this line leave it null, so no transaction
                // is touched.
                transactionId = unitOptions.Unit.StartTransaction();

                // Runs inside the transaction, so any writes it makes roll back together with the
                // rest.
                ValidarEstadoFechamentoInternal(unitOptions, codPedido, false);

                // The tip item is removed only while the tip feature is active in configuration,
                // so a reopened order does not keep a tip from its earlier close.
                if (ConfiguracaoFlyweight.GetGorjetaConfig().Ativo)
                {
                    ExecutionResponseExtensions.ThrowWhenFalse(srvItemPedido.RemoverGorjeta(codPedido));
                }

                // A value in CodigoContatoFiado marks an order charged to a contact's current
                // account; that charge is reversed through EstornarPedido before the order
                // reopens.
                if (pedido.CodigoContatoFiado.HasValue)
                {
                    ExecutionResponseExtensions.ThrowWhenFalse(srvContaCorrenteService.EstornarPedido(codPedido, param));
                }

                ExecutionResponseExtensions.ThrowWhenFalse(srvPedido.Reabrir(codPedido));
                // Delivery orders also get their delivery status reset, tagged with the operation
                // type, user and station taken from the caller's parameters.
                if (pedido.TipoEnum == PedidosTipo.DELIVERY)
                {
                    // "A" is the status passed to the delivery service and "Reabrir" the label for
                    // this change; both are sent as literal values.
                    var param_Delivery = AtualizacaoStatusParam.Criar("A", param.TipoOperacao, "Reabrir");
                    param_Delivery.CodigoUsuario = param.CodigoUsuario;
                    param_Delivery.NomeEstacao = param.NomeEstacao;
                    ExecutionResponseExtensions.ThrowWhenFalse(srvDelivery.AtualizarStatus(codPedido, param_Delivery));
                }

                // An audit entry with origin "Pedido", the order code and the user who reopened
                // it; it is written inside the transaction, so it rolls back with the reopen.
                var param_Log = new NovoLogParam
                {
                    Origem = "Pedido",
                    CodigoOrigem = codPedido,
                    Descricao = "Reabertura",
                    CodigoUsuario = param.CodigoUsuario
                };

                ExecutionResponseExtensions.ThrowWhenFalse(srvLog.Criar(param_Log));

                // The notification takes its type from the order read earlier, so delivery and
                // other order types are told apart.
                if (param.InserirMensagemNotificacao)
                {
                    var param_MensagemNotificacao = param.CriarMensagemNotificacao(AlteracoesPedido.REABERTURA);
                    param_MensagemNotificacao.Tipo = pedido.TipoEnum;
                    ExecutionResponseExtensions.ThrowWhenFalse(srvComumPedido.CriarMensagemNotificacao(codPedido, param_MensagemNotificacao));
                }

                // Runs after every write. If GerarExcecaoInternal throws, the catch produces a
                // failed response and the finally block rolls back all the work above.
                if (param.GerarExcecao)
                {
                    GerarExcecaoInternal();
                }

                resp = new ExecutionResponse(true, "Pedido reaberto com sucesso!");
            }
            catch (Consumer.CommonObjects.Responses.ResponseException ex)
            {
                // A ResponseException already carries a full response, which is returned as it is,
                // keeping its message and status instead of wrapping the exception.
                Logger?.WriteResponse(ex.Response);
                resp = ex.Response;
            }
            catch (Exception ex)
            {
                // Any other exception is logged and wrapped in a failed response, which also leads
                // to a rollback.
                Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex);
            }
            finally
            {
                // The commit happens only when a transaction was started and the final response
                // succeeded; any failure after StartTransaction rolls back.
                if (transactionId != null)
                {
                    if (resp.Success)
                        unitOptions.Unit.CommitTransaction(transactionId);
                    else
                        unitOptions.Unit.RollbackTransaction(transactionId);
                }

                // The null-conditional call covers the case where UnitUtils.Create itself threw
                // before a unit existed.
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Builds the text shown when reopening is blocked by a closed cashier.
        /// </summary>
        private string MontarMensagemCaixaFechadoInternal(Consumer.ServiceAbstractions.Services.Financas.IPagamentoService srvPagamento, int codPedido)
        {
            var respCaixa = srvPagamento.SelecionarUltimoCaixaPedido(codPedido);
            // If the cashier lookup fails, null is passed on, so a message is still built instead
            // of a second error being raised.
            var model = respCaixa.Success ? respCaixa.Model : null;
            return ReaberturaCaixa.MontarMensagemBloqueio(model);
        }

        /// <summary>
        /// Read-only wrapper: it opens a unit, makes one service call and returns that response
        /// unchanged. An exception becomes a failed ListResponse, and the unit is disconnected in
        /// every case.
        /// </summary>
        public ListResponse<int> SelecionarCampanhaAtiva()
        {
            ListResponse<int> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarCampanhaService(unitOptions).SelecionarCampanhaAtiva();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ListResponse<int>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Returns the service's list of printed item codes for the order; the same unit-per-call
        /// pattern applies.
        /// </summary>
        public ListResponse<int> SelecionarItensImpressos(int codPedido)
        {
            ListResponse<int> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).SelecionarItensImpressos(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ListResponse<int>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Passes the order code straight to the item service and returns its list as it is.
        /// </summary>
        public ListResponse<int> SelecionarItensPrincipais(int codPedido)
        {
            ListResponse<int> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).SelecionarItensPrincipais(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ListResponse<int>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Same pattern as SelecionarItensPrincipais, calling the item service's TotalNulo variant.
        /// </summary>
        public ListResponse<int> SelecionarItensPrincipaisTotalNulo(int codPedido)
        {
            ListResponse<int> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).SelecionarItensPrincipaisTotalNulo(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ListResponse<int>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Reports whether cancelling this item needs a cancellation slip printed. Example: an item
        /// already printed, with ImprimeCupomCancelamento off, gives false; with it on, gives true.
        /// An item not yet printed always gives false.
        /// </summary>
        public SingleResponse<bool> VerificarCancelamentoImpressaoItem(int codPedidoItem)
        {
            SingleResponse<bool> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).VerificarItemImpresso(codPedidoItem);
                // Overrides only a successful true result; a failed response from the item service
                // is returned untouched.
                if (resp.Success && resp.Model && !ConfiguracaoFlyweight.GetPedidoConfig().ImprimeCupomCancelamento)
                {
                    resp = new SingleResponse<bool>(false);
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<bool>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Unlike VerificarCancelamentoImpressaoItem, this returns the printed flag as it is, with
        /// no configuration check.
        /// </summary>
        public SingleResponse<bool> VerificarItemImpresso(int codPedidoItem)
        {
            SingleResponse<bool> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).VerificarItemImpresso(codPedidoItem);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<bool>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Returns which operations the order allows, as decided by the order service; nothing is
        /// added here.
        /// </summary>
        public SingleResponse<OperacaoPermitidaPedido> VerificarOperacaoPermitida(int codPedido)
        {
            SingleResponse<OperacaoPermitidaPedido> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarPedidoService(unitOptions).VerificarOperacaoPermitida(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<OperacaoPermitidaPedido>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Item-level counterpart of VerificarOperacaoPermitida; it goes to the item service
        /// instead of the order service.
        /// </summary>
        public SingleResponse<OperacaoPermitidaItem> VerificarOperacaoPermitidaItem(int codPedidoItem)
        {
            SingleResponse<OperacaoPermitidaItem> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).VerificarOperacaoPermitida(codPedidoItem);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<OperacaoPermitidaItem>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Passes the order service's active check through unchanged.
        /// </summary>
        public SingleResponse<bool> VerificarAtivo(int codPedido)
        {
            SingleResponse<bool> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarPedidoService(unitOptions).VerificarAtivo(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<bool>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Returns the item service's print-ticket count model for the order.
        /// </summary>
        public SingleResponse<ItemFichaImpressa> RetornarQuantidadeItensFichas(int codPedido)
        {
            SingleResponse<ItemFichaImpressa> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarItemPedidoService(unitOptions).RetornarQuantidadeItensFichas(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<ItemFichaImpressa>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Sets the closing status, then optionally recalculates the order values and posts a
        /// FECHAMENTO notification. All three run in one transaction, so a failure in a later step
        /// undoes the status change.
        /// </summary>
        public IExecutionResponse DefinirStatusFechamento(int codPedido, DefinicaoStatusFechamentoParam param)
        {
            IExecutionResponse resp = null;

            var transactionId = default(string);
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var srvPedido = Factory.CriarPedidoService(unitOptions);
                var srvComumPedido = Factory.CriarComumPedidoService(unitOptions);

                // The transaction opens before the first write; once it exists, the finally block
                // decides between commit and rollback.
                transactionId = unitOptions.Unit.StartTransaction();

                ExecutionResponseExtensions.ThrowWhenFalse(srvPedido.DefinirStatusFechamento(codPedido, param));

                // Recalculation runs after the status change, so it sees the new status within the
                // same transaction.
                if (param.AtualizarValores)
                {
                    ExecutionResponseExtensions.ThrowWhenFalse(srvPedido.AtualizarValores(codPedido));
                }

                if (param.InserirMensagemNotificacao)
                {
                    var param_MensagemNotificacao = param.CriarMensagemNotificacao(AlteracoesPedido.FECHAMENTO);
                    ExecutionResponseExtensions.ThrowWhenFalse(srvComumPedido.CriarMensagemNotificacao(codPedido, param_MensagemNotificacao));
                }

                resp = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex);
            }
            finally
            {
                if (transactionId != null)
                {
                    // resp is checked for null as well, because the finally block can run before
                    // resp has been assigned.
                    if (resp != null && resp.Success)
                        unitOptions.Unit.CommitTransaction(transactionId);
                    else
                        unitOptions.Unit.RollbackTransaction(transactionId);
                }

                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Records the account-print request on the order in a single service call.
        /// </summary>
        public IExecutionResponse SolicitarImpressaoConta(int codPedido, bool confirma)
        {
            IExecutionResponse resp = null;

            var transactionId = default(string);
            IUnitOptions unitOptions = null;
            try
            {
                // The bool is mapped to the OpcoesSN value the order service expects: true becomes
                // Sim and false becomes Nao.
                var statusContaImpressa = confirma ? OpcoesSN.Sim : OpcoesSN.Nao;
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarPedidoService(unitOptions).SolicitarImpressaoConta(codPedido, statusContaImpressa);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex);
            }
            finally
            {
                if (transactionId != null)
                {
                    if (resp != null && resp.Success)
                        unitOptions.Unit.CommitTransaction(transactionId);
                    else
                        unitOptions.Unit.RollbackTransaction(transactionId);
                }

                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Returns the codes of orders waiting to be printed, as listed by the order service.
        /// </summary>
        public ListResponse<int> ListarAguardandoImpressao()
        {
            ListResponse<int> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarPedidoService(unitOptions).ListarAguardandoImpressao();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ListResponse<int>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Marks each item chosen for printing, one call per item, then optionally posts an
        /// ITENSIMPRESSOS notification. There is no transaction here, so items marked before a
        /// later failure stay marked.
        /// </summary>
        public IExecutionResponse MarcarItensComoImpressos(int codPedido, ItemPedidoImpressaoParam param)
        {
            IExecutionResponse resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                var srvItem = Factory.CriarItemPedidoService(unitOptions);
                var srvComum = Factory.CriarComumPedidoService(unitOptions);

                // The item list depends on both the order and the filters in param; if fetching it
                // fails, the method stops before anything is marked.
                var respItens = srvItem.ListarItensParaImpressao(codPedido, param);
                ExecutionResponseExtensions.ThrowWhenFalse(respItens);

                // Logs the chosen item codes joined by commas, for example "Itens para marcar:
                // 12,15", for tracing which items a call touched.
                var aux = "Itens para marcar: " + string.Join(",", respItens.Model);
                Logger?.WriteInfo(aux);

                // itemCount holds an item code from the list, not a count; each code is marked on
                // its own.
                foreach (var itemCount in respItens.Model)
                {
                    resp = srvItem.MarcarItemComoImpresso(itemCount, param.MarcarComoProduzidoEntregue);
                    // Only a DbUpdateException triggers a retry; other failures on an item leave
                    // resp failed and the loop carries on to the next item.
                    if (!resp.Success && resp.Exception is System.Data.Entity.Infrastructure.DbUpdateException)
                    {
                        // Blocks the calling thread for three seconds before the single retry.
                        Task.Delay(TimeSpan.FromSeconds(3)).Wait();

                        IUnitOptions unitOptionsRetry = null;
                        try
                        {
                            // The retry builds a new unit and a new item service instead of
                            // reusing the first ones. That unit is disconnected right after this
                            // one item.
                            unitOptionsRetry = UnitUtils.Create(Logger, DbSettings);

                            resp = Factory.CriarItemPedidoService(unitOptionsRetry).MarcarItemComoImpresso(itemCount, param.MarcarComoProduzidoEntregue);
                        }
                        catch (Exception ex)
                        {
                            // An exception during the retry is logged and swallowed, so resp keeps
                            // the first failed response and the loop goes on.
                            Logger?.WriteException(ex);
                        }
                        finally
                        {
                            unitOptionsRetry?.Disconnect();
                        }
                    }
                }

                // A notification failure does throw, which sends the method to the outer catch and
                // returns a failed response.
                if (param.InserirMensagemNotificacao)
                {
                    var paramComum = param.CriarMensagemNotificacao(AlteracoesPedido.ITENSIMPRESSOS);

                    resp = srvComum.CriarMensagemNotificacao(codPedido, paramComum);
                    ExecutionResponseExtensions.ThrowWhenFalse(resp);
                }

                // Reached only when the item list was read and the optional notification
                // succeeded.
                resp = new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new ExecutionResponse(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }

            return resp;
        }

        /// <summary>
        /// Returns whether the cashier linked to the order is open; Reabrir performs the same check
        /// through this service before reopening.
        /// </summary>
        public SingleResponse<bool> VerificarCaixaAbertoPedido(int codPedido)
        {
            SingleResponse<bool> resp;
            IUnitOptions unitOptions = null;
            try
            {
                unitOptions = UnitUtils.Create(Logger, DbSettings);
                resp = Factory.CriarPagamentoService(unitOptions).VerificarCaixaAbertoPedido(codPedido);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<bool>(ex);
            }
            finally
            {
                unitOptions?.Disconnect();
            }
            return resp;
        }
    }
}
