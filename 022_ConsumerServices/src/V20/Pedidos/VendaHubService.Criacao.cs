/*
 * Implements order creation, saving and deletion for the sales hub. Each public method opens its
 * own unit from Logger and DbSettings, builds the services it needs through Factory on that same
 * unit, and disconnects the unit in a finally block. Writes that must succeed together run inside
 * a transaction on options.Unit. Commit or rollback depends on reaching the end of the work, or on
 * whether the returned response reports success. Failures come back as responses rather than being
 * rethrown: a ResponseException keeps its own response, and any other exception is wrapped.
 */
using Consumer.ServiceAbstractions.Services.Regras;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PagamentoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
using Consumer.Services.Extensoes;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Microsoft.SqlServer.Server;
using CALVONO.Common;
using System;

namespace Consumer.Services.V20.Pedidos
{
    public partial class VendaHubService : HubService, IVendaHubService
    {
        private ServiceCreator GetServiceCreator() => new ServiceCreator(Logger, DbSettings);

        #region Criacao
        /// <summary>
        /// Returns a service fee percentage only for Balcao orders, or for Caixa orders when
        /// CobrarTaxaServicoPedidoBalcao is on; every other type returns null and discards
        /// taxaAtual. Within the allowed types, a rate passed in by the caller wins over the
        /// configured PercentualTaxaServico. Example: Balcao with taxaAtual null and a configured
        /// 10 gives 10; Caixa with taxaAtual 12 and the flag off gives null.
        /// </summary>
        private decimal? RetornarTaxaServicoInternal(PedidosTipo tipo, decimal? taxaAtual)
        {
            decimal? taxa = default;
            var pedidoConfig = ConfiguracaoFlyweight.GetPedidoConfig();
            if (tipo == PedidosTipo.Balcao || (tipo == PedidosTipo.Caixa && pedidoConfig.CobrarTaxaServicoPedidoBalcao))
            {
                if (taxaAtual != null)
                {
                    taxa = taxaAtual;
                }
                else
                {
                    taxa = pedidoConfig.PercentualTaxaServico.HasValue ? (decimal?)pedidoConfig.PercentualTaxaServico.Value : null;
                }
            }
            return taxa;
        }
        /// <summary>
        /// True only when no password was supplied, UtilizaSenha is on, and VerificarModuloSenha
        /// reports true for this type; a failed check response throws out to the caller. Criar uses
        /// the result to decide whether to generate a password inside its transaction.
        /// </summary>
        private bool VerificarCriacaoSenhaInternal(IUnitOptions options, PedidosTipo tipo, int? senhaAtual)
        {
            bool validacaoSenha = false;
            if (senhaAtual == null)
            {
                var pedidoConfig = ConfiguracaoFlyweight.GetPedidoConfig();
                if (pedidoConfig.UtilizaSenha)
                {
                    IPedidoService pedidoService = Factory.CriarPedidoService(options);
                    var respVerifModuloSenha = pedidoService.VerificarModuloSenha(tipo);
                    respVerifModuloSenha.ThrowWhenFalse();
                    validacaoSenha = respVerifModuloSenha.Model;
                }
            }
            return validacaoSenha;
        }

        /// <summary>
        /// Creates the order, plus its delivery record and delivery fee when it is a Delivery
        /// order, in one transaction. The fee lookup and password check run before the transaction;
        /// the password is generated inside it, so a rollback discards it.
        /// </summary>
        public SingleResponse<int> Criar(NovoPedidoParam param)
        {
            SingleResponse<int> result = null;
            int? codPedido = null;
            string transaction = null;
            bool exito = false;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IPedidoService pedidoService = Factory.CriarPedidoService(options);
                IDeliveryService deliveryService = Factory.CriarDeliveryService(options);
                IComumPedidoService comumPedidoService = Factory.CriarComumPedidoService(options);

                if (param.BuscarTaxaServico)
                {
                    // When BuscarTaxaServico is set, the incoming rate is replaced, so for any
                    // type other than Balcao or an enabled Caixa it becomes null.
                    param.PercentualTaxaServico = RetornarTaxaServicoInternal(param.Tipo, param.PercentualTaxaServico);
                }
                bool validacaoSenha = VerificarCriacaoSenhaInternal(options, param.Tipo, param.Senha);
                try
                {
                    // exito is set only after every step below succeeds; any ThrowWhenFalse throw
                    // skips it, and the inner finally rolls back.
                    transaction = options.Unit.StartTransaction();
                    if (validacaoSenha)
                    {
                        var responseSenha = pedidoService.GerarSenha();
                        responseSenha.ThrowWhenFalse();
                        param.Senha = responseSenha.Model;
                    }
                    result = pedidoService.Criar(param);
                    result.ThrowWhenFalse();
                    codPedido = result.Model;
                    if (param.Tipo == PedidosTipo.Delivery)
                    {
                        // The delivery record is created before the fee is assigned, and both
                        // share the order's transaction.
                        deliveryService.Criar(codPedido.Value).ThrowWhenFalse();
                        var respAtriTaxa = deliveryService.AtribuirValorTaxaEntrega(codPedido.Value);
                        respAtriTaxa.ThrowWhenFalse();
                    }
                    exito = true;
                }
                finally
                {
                    // The transaction is closed here, before the notification steps run, so the
                    // order stays committed even if those later calls fail.
                    if (transaction != null)
                    {
                        if (exito)
                        {
                            options.Unit.CommitTransaction(transaction);
                        }
                        else
                        {
                            options.Unit.RollbackTransaction(transaction);
                        }
                        transaction = null;
                    }
                }
                // Notification and CRM messages run outside the transaction; a failure there
                // returns an error response although the order is already saved.
                if (param.InserirMensagemNotificacao && codPedido.HasValue)
                {
                    var messageParam = Extensoes.GeralExtension.CriarMensagemNotificacao(param, AlteracoesPedido.NovoPedido);
                    messageParam.Tipo = param.Tipo;
                    comumPedidoService.CriarMensagemNotificacao(codPedido.Value, messageParam).ThrowWhenFalse();
                }

                // codPedido always has a value here, because any failure before this point throws
                // out of the try.
                comumPedidoService.CriarMensagemNovoPedidoCrm(codPedido.Value).ThrowWhenFalse();
            }
            catch (ResponseException respEx)
            {
                // The failing response carried by the exception is logged and converted to the int
                // result.
                Logger?.WriteResponse(respEx.Response);
                result = respEx.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<int>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Builds a mobile order model through CriarMobile on a fresh unit with no transaction, and
        /// returns the service response as is.
        /// </summary>
        public SingleResponse<PedidoMobileModel> CriarMobileMemoria(NovoPedidoParam param)
        {
            SingleResponse<PedidoMobileModel> result = null;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IPedidoService pedidoService = Factory.CriarPedidoService(options);
                result = pedidoService.CriarMobile(param);
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteException(respEx);
                result = respEx.Response.ToSingleResponse<PedidoMobileModel>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<PedidoMobileModel>(ex);
            }
            finally
            {
                options?.Disconnect();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Saves an order, optionally validating edit rights first and recomputing totals
        /// afterwards.
        /// </summary>
        public SingleResponse<int> Salvar(SalvarPedidoParam param)
        {
            SingleResponse<int> result = null;
            string transaction = null;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IPedidoService pedidoService = Factory.CriarPedidoService(options);
                // Codigo 0 skips edit validation, and this check runs before the transaction
                // opens.
                if (param.ValidarEdicao && param.Pedido.Codigo != 0)
                {
                    var respValid = new ValidarEdicaoPedidoParam(true);
                    pedidoService.ValidarEdicao(param.Pedido.Codigo, respValid).ThrowWhenFalse();
                }
                transaction = options.Unit.StartTransaction();
                result = pedidoService.Salvar(param.Pedido);
                result.ThrowWhenFalse();
                // AtualizarValores receives the saved order's code from result.Model; if it fails,
                // the throw replaces result with the error, so the finally rolls back the save.
                if (param.AtualizarValores)
                {
                    pedidoService.AtualizarValores(result.Model).ThrowWhenFalse();
                }
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteException(respEx);
                result = respEx.Response.ToSingleResponse<int>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<int>(ex);
            }
            finally
            {
                // Commit depends on result.Success, since every failure path above assigns a
                // failed result.
                if (transaction != null)
                {
                    if (result?.Success == true)
                    {
                        options.Unit.CommitTransaction(transaction);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(transaction);
                    }
                }
                options?.Disconnect();
            }
            return result;
        }

        /// <summary>
        /// Deletes an order in two phases. Validations and item recalculation run first, without a
        /// transaction. Then one transaction handles payments, items, the mobile flag, the order
        /// itself, the loyalty reversal and the cancellation queue.
        /// </summary>
        public IExecutionResponse Excluir(int codPedido, ExclusaoPedidoParam param)
        {
            IExecutionResponse result = null;
            string transaction = null;
            IUnitOptions options = null;
            try
            {
                options = UnitUtils.Create(Logger, DbSettings);
                IPedidoService pedidoService = Factory.CriarPedidoService(options);
                IItemPedidoService itemPedidoService = Factory.CriarItemPedidoService(options);
                IPagamentoService pagamentoService = Factory.CriarPagamentoService(options);
                IFidelidadeService fidelidadeService = Factory.CriarFidelidadeService(options);
                IComumPedidoService comumPedidoService = Factory.CriarComumPedidoService(options);
                IValidacaoService validacaoService = Factory.CriarValidacaoService(options);
                var validExcParam = new ValidarEdicaoPedidoParam(false);
                pedidoService.ValidarEdicao(codPedido, validExcParam).ThrowWhenFalse();
                pedidoService.VerificarStatusDelivery(codPedido).ThrowWhenFalse();
                pedidoService.ValidarExclusao(codPedido).ThrowWhenFalse();
                // Items with null totals are recalculated and order values refreshed before
                // checking for items still pending calculation. If any remain, deletion stops with
                // a RuleValidationException before any transaction opens.
                var respRecalc = itemPedidoService.RecalcularItensTotalNulo(codPedido);
                respRecalc.ThrowWhenFalse();
                //Atualiza valores pedido
                var respAtuPed = pedidoService.AtualizarValores(codPedido);
                respAtuPed.ThrowWhenFalse();
                var respCalcPend = itemPedidoService.VerificarItensNaoCalculados(codPedido);
                respCalcPend.ThrowWhenFalse();
                if (respCalcPend.Model == true)
                {
                    throw new RuleValidationException(Consumer.Resources.Services.PedidoServiceRes.ExistemItensComCalculoPendente);
                }

                // Payments are removed before items, and the order is marked deleted only after
                // both.
                transaction = options.Unit.StartTransaction();
                //Exclui os pagamentos
                ExclusaoPagamentoParam excluirPag = new ExclusaoPagamentoParam
                {
                    CodigoUsuario = param.CodigoUsuario,
                    ObsMovimentacaoCaixa = param.Motivo
                };
                var respExcPags = pagamentoService.ExcluirPedido(codPedido, excluirPag);
                respExcPags.ThrowWhenFalse();
                //Exclui os itens pedidos
                var respExcItens = itemPedidoService.ExcluirPedido(codPedido, param);
                respExcItens.ThrowWhenFalse();
                //Atualiza tag processado para false
                var respAltPed = pedidoService.AtualizarTagMobileProcessado(codPedido);
                respAltPed.ThrowWhenFalse();
                //Marca como excluido
                result = pedidoService.Excluir(codPedido, param);
                var estornoParam = new EstornoExtratoParam
                {
                    CodigoUsuario = param.CodigoUsuario,
                    Motivo = param.Motivo,
                    PermiteEstornoDebito = true
                };
                var respFidel = fidelidadeService.EstornarResgatePedidoCancelado(codPedido, estornoParam);
                respFidel.ThrowWhenFalse();
                var respFilaCancel = comumPedidoService.GerenciarFilaCancelamentoPedido(codPedido, param.Motivo);
                respFilaCancel.ThrowWhenFalse();
                if (param.InserirMensagemNotificacao)
                {
                    var notifParam = Extensoes.GeralExtension.CriarMensagemNotificacao(param, AlteracoesPedido.Excluir);
                    comumPedidoService.CriarMensagemNotificacao(codPedido, notifParam).ThrowWhenFalse();
                }
            }
            catch (ResponseException respEx)
            {
                Logger?.WriteException(respEx);
                // Errors come back as PedidoDto-typed responses, which still satisfy
                // IExecutionResponse.
                result = respEx.Response.ToSingleResponse<PedidoDto>();
            }
            catch (RuleValidationException respEx)
            {
                Logger?.WriteError(respEx.Message);
                result = new ExecutionResponse(false, respEx.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                result = new SingleResponse<PedidoDto>(ex);
            }
            finally
            {
                if (transaction != null)
                {
                    if (result != null && result.Success)
                    {
                        options.Unit.CommitTransaction(transaction);
                    }
                    else
                    {
                        options.Unit.RollbackTransaction(transaction);
                    }
                }
                options?.Disconnect();
            }
            return result;
        }
    }
}
