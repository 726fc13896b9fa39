/*
 * Deletes, rolls back and cancels online orders, and removes broken entries from the integration
 * queue. DesfazerPedidoAndAmarracoes undoes a local order created from an integration on the
 * caller's context. ExcluirAutomatico deletes an open order through the service's own Db and
 * reports the outcome in an ExecutionResponse. CancelarEntregaDeliveryHub asks DeliveryHub to
 * cancel an order or its courier, and RemoverPedidoDaFila resolves an OrderIntegration entry.
 * These methods share the Settings, Bloco and Logger set on the service instance, and the error
 * paths of the first two set ContemErros.
 */
namespace Consumer.Services.PedidoOnline
{
    using Consumer.CommonObjects.Logging;
    using Consumer.CommonObjects.Responses;
    using Consumer.ServiceAbstractions.Services;
    using Consumer.ServiceAbstractions.Services.Promocoes;
    using Consumer.ServiceAbstractions.Services.Promocoes.FidelidadeModels;
    using Consumer.Services.Pedido;
    using Consumer.Services.PedidoOnline.Integracoes;
    using Consumer.Services.PedidoOnline.Integracoes.Providers;
    using Consumer.Services.PedidoOnline.Modelos;
    using Consumer.Utils.Extensions.Logging;
    using Consumer.Utils.Extensions.Responses;
    using DeliveryIntegration.Domain;
    using DeliveryIntegration.Domain.Entities;
    using DeliveryIntegration.Domain.Models;
    using FirebirdSql.Data.FirebirdClient;
    using CALVONO.Common;
    using CALVONO.Common.Extensions;
    using CALVONO.Consumer.Data.Context;
    using CALVONO.Consumer.Data.Entities;
    using System;
    using System.Data;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading.Tasks;
    using ExceptionExtensions = CALVONO.Common.Extensions.ExceptionExtensions;
    using Responses = Consumer.CommonObjects.Responses;
    using PEDIDOS = CALVONO.Consumer.Data.Entities.PEDIDOS;

    /// <summary>
    /// Acoes de pedido e robustez de integracao (estorno best-effort, remocao da fila) da PedidoOnlineService.
    /// </summary>
    public partial class PedidoOnlineService : ServiceContext
    {
        /// <summary>
        /// Best-effort rollback on the caller's db. It deletes the order, unlinks the iFood or
        /// MeldaNia record, returns the DeliveryHub entry, deletes active payments and reverses
        /// loyalty redemptions. It never throws: any exception sets ContemErros and is logged, so
        /// callers must check ContemErros. A null novoPedido does nothing. The iFood and MeldaNia
        /// entities are only saved if that same db tracks them.
        /// </summary>
        public void DesfazerPedidoAndAmarracoes(ConsumerContext db, PEDIDOS novoPedido, IFOODPEDIDO pedidoIfood = null, MELDANIAPEDIDO pedidoMeldaNia = null, int? orderIntegrationId = null)
        {
            // PedidoService runs on the caller's db, so the deletion goes into the same
            // SaveChanges as the integration updates below.
            PedidoService pedidoService = new PedidoService(null, db);
            var fidelidadeService = SrvFactory?.CriarFidelidadeService();

            try
            {
                if (novoPedido != null)
                {
                    // Exclui o Pedido
                    pedidoService.ExcluirPedido(
                        novoPedido,
                        Settings.CodigoUsuario,
                        Settings.CodigoUsuario,
                        Consumer.Resources.Services.PedidoOnlineRes.ExclusaoPedidoNaoIntegradoOnLine,
                        novoPedido.ITENSPEDIDO.Listar().ToList());
                    
                    if (pedidoIfood != null)
                    {
                        // Atualiza o iFood
                        pedidoIfood.CODIGOPEDIDOCONSUMER = null;
                        // Detaching the iFood record puts STATUS back to "PLACED" and STATUSITENS
                        // to "I" along with the cleared order link.
                        pedidoIfood.STATUS = "PLACED";
                        pedidoIfood.STATUSITENS = "I";
                    }

                    // The MeldaNia record is unlinked the same way, with STATUS "3" and
                    // STATUSITENS cleared.
                    if (pedidoMeldaNia != null)
                    {
                        // Atualiza o MeldaNia
                        pedidoMeldaNia.CODIGOPEDIDOCONSUMER = null;
                        pedidoMeldaNia.STATUS = "3";
                        pedidoMeldaNia.STATUSITENS = null;
                    }
                    
                    // The first save commits the deletion and the unlinking before the DeliveryHub
                    // call. If a later step fails, these changes stay saved and the exception is
                    // only logged.
                    db.SaveChanges();

                    // Volta o Status Pedido para o OrderIntegration
                    if (novoPedido.IsDeliveryHub() && orderIntegrationId.HasValue)
                    {
                        // This runs only for DeliveryHub orders that have an integration id. The
                        // nullable id goes through Helper.ToInt32.
                        Bloco.DeliveryHubData.DesfazerAtendimentoPedido(novoPedido.CODIGO, Helper.ToInt32(orderIntegrationId));
                    }

                    // Exclui Pagamento
                    if (novoPedido.PAGAMENTOS.Any(a => !a.DATADELETE.HasValue))
                    {
                        // Payments that already have DATADELETE are skipped. Each active payment
                        // is deleted with the same reason text used for the order.
                        foreach (var pagamento in novoPedido.PAGAMENTOS.Where(p => !p.DATADELETE.HasValue))
                        {
                            pagamento.Excluir(db, Settings.CodigoUsuario, Consumer.Resources.Services.PedidoOnlineRes.ExclusaoPedidoNaoIntegradoOnLine);
                        }
                    }

                    // The second save persists the payment deletions made by Excluir.
                    db.SaveChanges();

                    // estorno de fidelidade e campanha, caso tenha sido usado
                    var param = new EstornoExtratoParam()
                    {
                        CodigoUsuario = Settings.CodigoUsuario,
                        Motivo = Consumer.Resources.Services.PedidoOnlineRes.ExclusaoPedidoNaoIntegradoOnLine
                    };
                    // The reversal is attempted even when the order used no loyalty or campaign
                    // credit. A failed result is only logged and does not set ContemErros.
                    var result = fidelidadeService.EstornarResgatePedidoCancelado(novoPedido.CODIGO, param);
                    if (!result.Success)
                    {
                        Logger?.WriteError("Ocorreu um erro ao realizar estorno do fidelidade");
                    }
                }
            }
            catch (Exception ex)
            {
                ContemErros = true;
                Logger?.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes an open order automatically. Closed orders return Success false with a message.
        /// When cancelarSemAbrirTela is false, it returns Success false with an empty ErrorMessage
        /// and changes nothing. The inner catch discards pending changes on Db and rethrows; the
        /// outer catch fills ErrorMessage and Exception instead of throwing.
        /// </summary>
        public ExecutionResponse ExcluirAutomatico(int codigoPedido, int codigoUsuario, bool cancelarSemAbrirTela)
        {
            var retorno = new ExecutionResponse { Success = false };
            try
            {
                var fidelidadeService = SrvFactory?.CriarFidelidadeService();
                try
                {
                    var pedido = Db.PEDIDOS.FirstOrDefault(x => x.CODIGO == codigoPedido);
                    // The order is reloaded from the database before EstaAberto is checked, so a
                    // state changed by another process is seen.
                    Db.RefreshEntity(pedido); // Proteger contra Pedidos Duplicados

                    // Caso não seja estorno manual e o pedido não esteja aberto, não realiza operação
                    if (!pedido.EstaAberto)
                    {
                        retorno.ErrorMessage = "Pedidos finalizados não podem ser excluídos automaticamente.";
                        return retorno;
                    }

                    if (!cancelarSemAbrirTela)
                    {
                        retorno.ErrorMessage = string.Empty;
                        return retorno;
                    }

                    if (pedido.PAGAMENTOS.Any(s => !s.DATADELETE.HasValue))
                    {
                        foreach (var item in pedido.PAGAMENTOS.Where(p => !p.DATADELETE.HasValue))
                        {
                            // Unlike the rollback path, payments here are deleted without a reason
                            // text.
                            item.Excluir(Db, codigoUsuario);
                        }
                    }

                    // An item counts when its own product is stock-controlled or when any
                    // component of its recipe sheet (ITENSDAFICHA) is. Only these items are passed
                    // to ExcluirPedido, while DesfazerPedidoAndAmarracoes passes every item.
                    var itens = Db.ITENSPEDIDO
                        .Where(i => i.CODIGOPEDIDO == codigoPedido
                                    && (
                                        i.PRODUTODETALHE.ESTOQUECONTROLADO
                                        || i.PRODUTODETALHE.ITENSDAFICHA.Any(f => f.PRODUTODETALHEITEM.ESTOQUECONTROLADO)
                                       )
                                  );

                    var itensEntity = itens.ToList(); // incluir atualizaçao de estoque na transacao do pedido

                    var pedidoService = new PedidoService(null, Db);
                    pedidoService.ExcluirPedido(pedido, codigoUsuario, codigoUsuario, "Exclusão automática", itensEntity);

                    // Extract rows are matched to items by CODIGOITEMPEDIDO. A null
                    // CODIGOITEMPEDIDO is compared as 0.
                    var codigoItens = pedido.ITENSPEDIDO.Select(s => s.CODIGO).ToList();

                    // Disparar exclusao para o estorno do resgate.
                    var existeExtratoItens = Db.CAMPANHAEXTRATO
                        .Any(a => !a.DATADELETE.HasValue && codigoItens.Contains(a.CODIGOITEMPEDIDO.HasValue ? a.CODIGOITEMPEDIDO.Value : 0));

                    var existeExtratoPedido = pedido.CAMPANHAEXTRATO.Any();

                    if (existeExtratoItens || existeExtratoPedido)
                    {
                        var param = new EstornoExtratoParam()
                        {
                            CodigoUsuario = codigoUsuario,
                            Motivo = "Exclusão automática"
                        };
                        // Here a failed reversal throws through ThrowWhenFalse. Control then
                        // reaches the inner catch, which undoes the pending changes, so the order
                        // deletion is not kept.
                        fidelidadeService.EstornarResgatePedidoCancelado(pedido.CODIGO, param).ThrowWhenFalse();
                    }

                    retorno.Success = true;
                }
                catch (Exception)
                {
                    ContemErros = true;
                    // Tracked changes on the shared Db are discarded so later calls on this
                    // service do not save a half-done deletion.
                    ConsumerContext.UndoingChangesDbContextLevel(Db);
                    throw;
                }
            }
            catch (Exception ex)
            {
                ContemErros = true;
                retorno.ErrorMessage = ex.GetInnerMostExceptionMessage();
                retorno.Exception = ex;
                Logger?.WriteException(ex);
            }

            return retorno;
        }

        /// <summary>
        /// cancelarPedido chooses between cancelling the whole order with cancelarParam and
        /// cancelling only the courier. No exception escapes: each is logged and turned into an
        /// ErrorMessage. Success stays false unless the DeliveryHub call itself succeeded.
        /// </summary>
        public async Task<IExecutionResponse> CancelarEntregaDeliveryHub(int codigoOrderIntegration, bool cancelarPedido, CancelamentoPedidoParam cancelarParam)
        {
            IExecutionResponse executionResponse = new Responses.ExecutionResponse { Success = false };
            try
            {
                if (cancelarPedido)
                {
                    executionResponse = await Bloco.DeliveryHub.SolicitarCancelamentoPedidoAsync(codigoOrderIntegration, cancelarParam);
                }
                else
                {
                    executionResponse = await Bloco.DeliveryHub.CancelarEntregador(codigoOrderIntegration);
                }

                if (executionResponse.Success)
                {
                    // On success, any message DeliveryHub returned is replaced by this fixed text.
                    executionResponse.Message = "Cancelamento solicitado com sucesso.";
                }
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                executionResponse.ErrorMessage = "Erro na requisição HTTP ao solicitar o cancelamento do pedido. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(ex);
            }
            catch (TimeoutException ex)
            {
                executionResponse.ErrorMessage = "Tempo de espera foi excedido ao solicitar o cancelamento do pedido. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(ex);
            }
            catch (OperationCanceledException ex)
            {
                executionResponse.ErrorMessage = "Task foi cancelada ao solicitar o cancelamento do pedido. Tente novamente mais tarde.";
                Logger?.WriteException(ex);
            }
            catch (Exception ex)
            {
                // Exceptions other than network, timeout or cancellation report their innermost
                // message and keep the exception object.
                executionResponse.ErrorMessage = ex.GetInnerMostExceptionMessage();
                executionResponse.Exception = ex;
                Logger?.WriteException(ex);
            }

            return executionResponse;
        }

        /// <summary>
        /// Remove um pedido da fila de integracao: pedido integrado DeliveryHub corrompido/ilegivel ainda sem pedido no PDV.
        /// </summary>
        public IExecutionResponse RemoverPedidoDaFila(PedidoOnlineViewModel pedidoSelecionado)
        {
            try
            {
                int orderIntegrationId;
                // For an entry whose CancelamentoStatus is "Integrado" (case-insensitive),
                // CodigoPedido holds the local order code, so the OrderIntegration row is looked
                // up by order. Otherwise CodigoPedido is already the OrderIntegration id.
                if (string.Equals(pedidoSelecionado?.CancelamentoStatus, "Integrado", StringComparison.OrdinalIgnoreCase))
                {
                    var orderIntegration = Bloco.DeliveryHubData.SelectPorPedido(Helper.ToInt32(pedidoSelecionado.CodigoPedido));
                    if (orderIntegration == null)
                    {
                        // A missing row is treated as already handled. It is logged as an alert
                        // and the operator is asked to refresh the queue.
                        Logger?.WriteAlert("RemoverPedidoDaFila: pedido Cód.Pedido " + pedidoSelecionado.CodigoPedido + " não encontrado em OrderIntegration - provavelmente já resolvido por outro processo.");
                        return new Responses.ExecutionResponse
                        {
                            Success = false,
                            ErrorMessage = "Este pedido já foi resolvido ou não está mais disponível. Atualize a fila e tente novamente."
                        };
                    }
                    orderIntegrationId = orderIntegration.ID;
                }
                else
                {
                    orderIntegrationId = Helper.ToInt32(pedidoSelecionado.CodigoPedido);
                }

                Logger?.WriteAlert($"Pedido integrado {orderIntegrationId} (provider {pedidoSelecionado?.ProviderName}) removido da fila pelo operador: payload ausente ou ilegível.");

                // The response from DeliveryHubData is returned unchanged.
                return Bloco.DeliveryHubData.ResolverPedido(orderIntegrationId);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // An exception becomes a failed response built from it instead of being rethrown.
                return new Responses.ExecutionResponse(ex);
            }
        }
    }
}
