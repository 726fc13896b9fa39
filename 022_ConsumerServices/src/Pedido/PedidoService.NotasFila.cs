/*
 * Reads fiscal notes for orders, checks orders for NF-e rows with rejected situation codes, lists
 * mobile orders still waiting for fiscal emission, updates an order's TAG, and reports orders to
 * the message queue through FilaMensagemService. Every method works on the shared Db context. Most
 * methods turn exceptions into failed SingleResponse, ListResponse or ExecutionResponse objects.
 * SolicitarEnvioPedidosFila has no catch, so its exceptions reach the caller;
 * SolicitarEnvioPedidoFila calls it inside its own try. GerenciarMudancaEntregadorApp uses the
 * class's srvConfiguracao, srvContato and srvFila members rather than building its own services.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.Geral;
using Consumer.Services.Config;
using Consumer.Services.FilaMensagem;
using Consumer.Services.V20;
using Consumer.Services.Contato;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Consumer.Services.Pedido
{
    public partial class PedidoService : ServiceContext
    {
        /// <summary>
        /// Returns the order's NFCE row with the highest CODIGO, read without change tracking. If
        /// the order has no NFCE, it returns a failed response with a message instead of a null
        /// model.
        /// </summary>
        public SingleResponse<NFCE> SelecionarUltimaNFCe(int codPedido)
        {
            SingleResponse<NFCE> response = null;
            try
            {
                // Ordering by CODIGO descending makes the most recently inserted emission the
                // result; for rows 10 and 12, row 12 is returned.
                NFCE nfce = Db.NFCE.AsNoTracking()
                    .Where(r => r.PEDIDO == codPedido)
                    .OrderByDescending(o => o.CODIGO)
                    .FirstOrDefault();

                if (nfce == null)
                {
                    response = new SingleResponse<NFCE>(false, $"Pedido não tem nenhuma nfce emitida.");
                    return response;
                }

                response = new SingleResponse<NFCE>()
                {
                    Model = nfce
                };
            }
            catch (Exception ex)
            {
                // Query errors become a failed response that carries the order code and the
                // innermost exception message.
                response = new SingleResponse<NFCE>(false, $"Erro ao consultar a NFCe do pedido {codPedido}: " + ex.GetInnerMostExceptionMessage());
            }
            return response;
        }

        /// <summary>
        /// Model is true when any NFE of the given orders has a CODIGOSITUACAO listed in
        /// situacoesRejeitada. For a single order, a valid note also reported by
        /// VerificarEmissaoNotaValida overrides that result. An empty list matches no rows, so the
        /// result is false.
        /// </summary>
        public SingleResponse<bool> VerificarEmissaoNFeRejeitada(List<int> codPeds)
        {
            List<short?> situacoesRejeitada = new List<short?> { 0, 8888 };

            try
            {
                SingleResponse<bool> response;
                // Count() > 0 runs as one database query over all the orders at once; the
                // per-order check below is only possible when exactly one order was passed.
                if (Db.NFE.Where(r => codPeds.Contains(r.CODIGOPEDIDO.Value) && situacoesRejeitada.Contains(r.CODIGOSITUACAO)).Count() > 0)
                {
                    if (codPeds.Count == 1)
                    {
                        // With one order, a rejected NFE counts only if VerificarEmissaoNotaValida
                        // succeeds and its Model is false or null. If that call fails, the code
                        // falls through and reports no rejected note.
                        var nfeValida = VerificarEmissaoNotaValida(codPeds[0]);
                        if (nfeValida.Success && nfeValida.Model != true)
                        {
                            response = new SingleResponse<bool>()
                            {
                                Message = string.Format("O(s) Pedido(s) possui(em) nota rejeitada/indefinida.", 1),
                                Model = true
                            };
                            return response;
                        }
                    }
                    else
                    {
                        // With several orders, any matching NFE is enough and no valid-note check
                        // is made.
                        response = new SingleResponse<bool>()
                        {
                            Message = string.Format("O(s) Pedido(s) possui(em) nota rejeitada/indefinida.", 1),
                            Model = true
                        };
                        return response;
                    }
                }

                response = new SingleResponse<bool>()
                {
                    Message = string.Format("O(s) Pedido(s) não possui(em) nota rejeitada/indefinida.", 1),
                    Model = false
                };

                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The exception is logged first and then returned as a failed response with the
                // resource text and the innermost message.
                return new SingleResponse<bool>(false, string.Format(PedidoServiceRes.ErroNaVerificacaoSituacaoPedido) + " " + ex.GetInnerMostExceptionMessage());
            }
        }


        /// <summary>
        /// Same lookup as SelecionarUltimaNFCe, but on NFE rows matched by CODIGOPEDIDO: highest
        /// CODIGO wins, and no row gives a failed response.
        /// </summary>
        public SingleResponse<NFE> SelecionarUltimaNFe(int codPedido)
        {
            SingleResponse<NFE> response = null;
            try
            {
                NFE nfe = Db.NFE.AsNoTracking()
                   .Where(r => r.CODIGOPEDIDO == codPedido)
                   .OrderByDescending(o => o.CODIGO)
                   .FirstOrDefault();

                if (nfe == null)
                {
                    response = new SingleResponse<NFE>(false, $"Pedido não tem nenhuma nfe emitida.");
                    return response;
                }

                response = new SingleResponse<NFE>()
                {
                    Model = nfe
                };
            }
            catch (Exception ex)
            {
                response = new SingleResponse<NFE>(false, $"Erro ao consultar a NFe do pedido {codPedido}: " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        /// <summary>
        /// Returns at most 20 order codes, lowest CODIGO first. An order qualifies when its
        /// DATADELETE equals the default, it closed on or after the fiscal start date, its TAG is
        /// "M-CP", and NOTAEMITIDA is 0 or null. It must also have a positive total.
        /// </summary>
        public ListResponse<int> ListarPedidosMobileAguardandoEmissaoFiscal()
        {
            ListResponse<int> response;
            try
            {
                var fiscConfig = ConfiguracaoFlyweight.GetFiscalConfig(false);
                // The total test passes on VALORTOTAL > 0 or on a rebuilt sum in which null parts
                // count as 0. For example, VALORTOTAL null, VALORENTREGA 5, items 20 and discount
                // 3 gives 22 > 0, so the order is included.
                var responsePedidos = Db.PEDIDOS
                    .AsNoTracking()
                    .Where(r =>
                        r.DATADELETE == default &&
                        r.DATAFECHAMENTO >= fiscConfig.DataInicialUso &&
                        r.TAG == "M-CP" &&
                        (r.NOTAEMITIDA == (int?)0 || r.NOTAEMITIDA == default(short?)) &&
                        (r.VALORTOTAL > (decimal?)0 || (r.VALORENTREGA + (r.VALORTOTALITENS ?? 0) + (r.TOTALSERVICO ?? 0) + (r.VALORTROCO ?? 0) + (r.VALORIVA ?? 0)) - (r.TOTALDESCONTO ?? 0) - (r.TOTALDESCONTOICMSDESON ?? 0) > 0))
                    .OrderBy(r => r.CODIGO)
                    .Take(20)
                    .Select(r => r.CODIGO)
                    .ToList();

                response = new ListResponse<int>(responsePedidos);
            }
            catch (Exception ex)
            {
                // Any failure, including a failure to read the fiscal configuration, is returned
                // inside the ListResponse instead of being thrown.
                response = new ListResponse<int>(ex);
            }
            return response;
        }

        /// <summary>
        /// Find returns a tracked entity, so assigning TAG and calling SaveChangesAsync writes the
        /// change. A missing order raises NullReferenceException, which the general catch logs and
        /// returns as a failed response.
        /// </summary>
        public async Task<Consumer.CommonObjects.Responses.IExecutionResponse> AtualizarTagAsync(int codPedido, string tag)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse response;
            try
            {
                var pedido = Db.PEDIDOS.Find(codPedido);
                if (pedido == null)
                {
                    throw new NullReferenceException(string.Format(PadraoRes.NaoLocalizado, codPedido));
                }

                pedido.TAG = tag;
                await Db.SaveChangesAsync();
                response = new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries its response, so it is passed on without
                // being logged.
                response = ex.Response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new ExecutionResponse(ex);
            }

            return response;
        }

        /// <summary>
        /// True only when the origin code is 4, 6 or 7. SolicitarEnvioPedidosFila uses this to
        /// decide whether to report the order as an online order.
        /// </summary>
        private bool VerificarPedidoOnline(int codigoPedidoOrigem)
        {
            return codigoPedidoOrigem.In(4, 6, 7);
        }

        /// <summary>
        /// Loads the order's DELIVERY row and queues the order only when STATUS is "P", "A" or "S".
        /// Any other status still returns success without queueing. A missing delivery row returns
        /// a failure with its message, and every failure is logged before it is returned.
        /// </summary>
        public IExecutionResponse SolicitarEnvioPedidoFila(int codPedido)
        {
            IExecutionResponse response;

            bool solicitarEnvio = false;

            try
            {
                var model = Db.DELIVERY.AsNoTracking().Where(r => r.CODIGOPEDIDO == codPedido).FirstOrDefault();

                if (model == null) throw new RuleValidationException("Delivery não encontrado");

                // All three accepted statuses lead to the same action; they are kept as separate
                // branches.
                if (model.STATUS == "P")
                {
                    solicitarEnvio = true;
                }
                else if (model.STATUS == "A")
                {
                    solicitarEnvio = true;
                }
                else if (model.STATUS == "S")
                {
                    solicitarEnvio = true;
                }

                if (solicitarEnvio)
                {
                    var pedidos = new List<int>() { codPedido };
                    SolicitarEnvioPedidosFila(pedidos);
                }

                response = new ExecutionResponse();
            }
            catch (RuleValidationException ex)
            {
                response = new ExecutionResponse(false, ex.Message);
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by SolicitarEnvioPedidosFila, which has no
                // handler of its own.
                response = new ExecutionResponse(ex);
            }

            if (!response.Success) Logger?.WriteResponse(response);

            return response;
        }

        /// <summary>
        /// Reads the delivery-app configuration once, then handles each order. Orders with
        /// CODIGOTIPOENTREGA 1 are reported to the queue when the app is active; online-origin
        /// orders are reported with TiposMudancaPedidoFila.ALL whether or not the app is active. A
        /// failed report is logged and the loop moves on.
        /// </summary>
        public void SolicitarEnvioPedidosFila(List<int> pedidos)
        {
            ExecutionResponse response;
            PedidoMudanca model;
            bool envioEntregador = false;

            // Built with this service's Logger and Db, so the configuration read uses the same
            // context.
            ConfiguracaoService srvConfiguracao = new ConfiguracaoService(Logger, Db);

            var appEntregador = srvConfiguracao.ObterConfiguracoesAppEntregador().Model;
            if (appEntregador?.Ativo ?? false)
            {
                envioEntregador = true;
            }

            FilaMensagemService srvFila = new FilaMensagemService(Logger, Db);

            PEDIDOS pedido;

            // Joins the order codes with commas for a single log line; for [3, 7] the log reads
            // "3,7".
            var logPedidos = pedidos.Concatenar((r) => { return r.ToString(); }, ",", true);
            Logger?.WriteInfo($"Solicitou o envio dos pedidos: {logPedidos}");

            foreach (var codigo in pedidos)
            {
                pedido = Db.PEDIDOS.AsNoTracking().Where(r => r.CODIGO == codigo).FirstOrDefault();

                if (envioEntregador)
                {
                    // When the order has no DELIVERY, ?. yields null, the comparison is false, and
                    // the else branch logs the resource message instead of queueing.
                    if (pedido.DELIVERY?.CODIGOTIPOENTREGA == 1)
                    {
                        model = new PedidoMudanca(codigo);
                        response = srvFila.ReportarEnvioPedido(model);

                        if (!response.Success) Logger?.WriteResponse(response);
                    }
                    else
                    {
                        // logPedidos is reused here to hold the per-order message.
                        logPedidos = string.Format(PedidoServiceRes.PedidoNaoConfiguradoEntregaEndereco, codigo);
                        Logger?.WriteInfo(logPedidos);
                    }
                }

                if (VerificarPedidoOnline(pedido.CODIGOPEDIDOORIGEM))
                {
                    var onlineModel = new FilaPedidoOnlineMudanca(codigo, TiposMudancaPedidoFila.ALL);
                    response = srvFila.ReportarEnvioPedidoOnline(onlineModel);

                    if (!response.Success) Logger?.WriteError(response.Exception, response.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// When the delivery app is inactive, it returns success and does nothing. When active, it
        /// validates the courier through srvContato and reports the courier change to the queue
        /// only if validation succeeds; the result of that report is not checked. A null courier
        /// code returns a failure.
        /// </summary>
        private ExecutionResponse GerenciarMudancaEntregadorApp(int codigoPedido, int? codigoEntregador)
        {
            ExecutionResponse response;

            var appEntregador = srvConfiguracao.ObterConfiguracoesAppEntregador().Model;
            if (appEntregador?.Ativo ?? false)
            {
                string msg;
                if (codigoEntregador.HasValue)
                {
                    // This text is handed to ValidarEntregador, so a validation error message says
                    // the order will not be added to the sync queue.
                    msg = " " + string.Format(PedidoServiceRes.PedidoXInfo, codigoPedido, PedidoServiceRes.NaoHaveraInclusaoFilaSincronizacao);
                    response = srvContato.ValidarEntregador(codigoEntregador.Value, msg);

                    if (response.Success)
                    {
                        srvFila.ReportarMudancaEntregador(new PedidoMudanca(codigoPedido));
                    }
                }
                else
                {
                    msg = string.Format(PedidoServiceRes.PedidoXCodigoEntregadorNulo, codigoPedido, PedidoServiceRes.NaoHaveraInclusaoFilaSincronizacao);
                    Logger?.WriteInfo(msg);
                    response = new ExecutionResponse(false, msg);
                }
            }
            else
            {
                response = new ExecutionResponse();
            }

            // Every failure, whether a rejected courier or a null code, is logged at info level
            // with its ErrorMessage before it is returned.
            if (!response.Success)
            {
                Logger?.WriteInfo(response.ErrorMessage);
            }

            return response;
        }
    }
}
