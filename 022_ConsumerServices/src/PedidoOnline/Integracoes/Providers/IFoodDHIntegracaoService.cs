/*
 * Connects the Consumer order system to iFood through the DeliveryHub layer exposed by BlocoDH. It
 * covers configuration checks, event polling, store status, authorization, courier requests and
 * payment posting. Initialization runs CarregarConfiguracaoInternal, which reads the stored iFood
 * configuration and sets both the static ready flag and the global IntegracaoIfoodV2 switch, so
 * every instance sees the result. Incoming orders arrive as events from
 * ChecarEProcessarFilaPedidosAsync. Their JSON can be rendered into a display table, and their
 * payments are posted as real payments when a cash register is open, or as planned payments
 * otherwise. Most hub calls catch network, timeout and cancellation errors and return them as
 * failed responses with a user message, while the payment methods let database and lookup errors
 * propagate.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using DeliveryIntegration.Domain.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using DeliveryIntegration.Domain.Enumerators;
using Consumer.Utils.Extensions.Logging;
using System.Net;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// Implements IIntegracaoService&lt;EventoModel&gt; for iFood. The constructor creates nothing,
    /// so BlocoDH and Settings must be assigned from outside before any method that reads them is
    /// called.
    /// </summary>
    public class IFoodDHIntegracaoService : ServiceContext, IIntegracaoService<EventoModel>
    {
        /// <summary>
        /// Static, so one successful InicializarServico marks the service ready for every instance
        /// in the process. Only InicializarServico writes it, and a call that throws leaves the
        /// previous value in place.
        /// </summary>
        private static bool ready = false;
        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        /// <summary>
        /// Filled by CarregarConfiguracaoInternal on each configuration check. It keeps its default
        /// null until the first check runs.
        /// </summary>
        public AppSettingsModel DeliveryHubConfigModel { get; private set; }

        public bool Ready { get { return ready; } }
        /// <summary>
        /// Constant provider name that does not depend on any loaded configuration.
        /// </summary>
        public string ProviderName { get { return "iFood"; } }


        public IFoodDHIntegracaoService() { }

        /// <summary>
        /// Runs only the base initialization. Configuration is loaded later, by
        /// VerificarConfiguracaoAsync or InicializarServico.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();


        }

        /// <summary>
        /// Reads the iFood entry through BlocoDH.DeliveryHubData and treats the integration as
        /// configured only when that entry carries a non-empty access token. A null configuration
        /// or a null IfoodConfig also counts as not configured. The result is returned and also
        /// written to the global ConfiguracaoIntegracaoIfood.IntegracaoIfoodV2 flag, so each call
        /// can switch that flag off again.
        /// </summary>
        private bool CarregarConfiguracaoInternal(short? subProviderId = null)
        {
            bool carregar = false;

            DeliveryHubConfigModel = BlocoDH.DeliveryHubData.Ler((short)OrderOriginProvider.iFood);
            if (!string.IsNullOrEmpty(DeliveryHubConfigModel?.IfoodConfig?.AccessToken)) { carregar = true; }
            ConfiguracaoIntegracaoIfood.IntegracaoIfoodV2 = carregar;
            return carregar;
        }

        /// <summary>
        /// The work runs synchronously, and Task.FromResult wraps the finished response to fit the
        /// asynchronous signature. Errors while reading the configuration are logged and returned
        /// as a failed response instead of being thrown.
        /// </summary>
        public async System.Threading.Tasks.Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null)
        {
            SingleResponse<bool> response;

            try
            {
                bool ok = CarregarConfiguracaoInternal();

                response = new SingleResponse<bool>(ok);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);

                response = new SingleResponse<bool>(ex);

            }

            return await System.Threading.Tasks.Task.FromResult(response);
        }

        public SingleResponse<bool> InicializarServico()
        {
            SingleResponse<bool> response;

            try
            {
                // Premium alone is not enough: a subscription object must also be present. A null
                // Settings throws here and ends in the catch below.
                bool isConfigured = Settings.VersaoConsumer.TipoVersao == Common.Versoes.TipoVersaoEnum.Premium && Settings.Assinatura != null;

                var carregou = CarregarConfiguracaoInternal();
                //Está carregado porém o software não está configurado, ou seja, licença inválida ou semassinatura premium.
                if (carregou && !isConfigured)
                {
                    // A token without a premium subscription yields Model false with an
                    // explanatory message, so the service stays not ready even though the hub
                    // holds a token.
                    response = new SingleResponse<bool>(false, "Somente assinatura premium pode ter iFood configurado. Utilize o Gestor de Pedidos do iFood e entre em contato com o nosso suporte.");
                }
                else
                {
                    // Every other combination passes the load result on: no token gives false, and
                    // a token under a premium subscription gives true.
                    response = new SingleResponse<bool>(carregou);
                }

                // The static flag follows the response model. It becomes true only when a token
                // exists and the version is premium with a subscription.
                ready = response.Model;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Wraps the original error, so the user message asks for a restart while the inner
                // exception still carries the cause.
                response = new SingleResponse<bool>(new Exception("Não foi possível inicializar o DeliveryHub, reinicie o Consumer.", ex));
            }

            return response;
        }

        /// <summary>
        /// Fetches pending iFood events from the hub and returns only those with the statuses
        /// listed below; other events are dropped from the result but still counted. Events the hub
        /// marks as not processed are logged and turn Success false, yet the filtered list is still
        /// returned in Model, so callers must read both fields.
        /// </summary>
        public async System.Threading.Tasks.Task<ListResponse<EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            List<EventoModel> pedidosAdicionados = new List<EventoModel>();
            ListResponse<EventoModel> response;
            try
            {
                int qtdEventos = 0;
                int qtdIntegrados = 0;

                bool sucesso = true;
                // A null event collection leaves both counters at zero and returns an empty list
                // with Success true.
                var events = await BlocoDH.DeliveryHub.ReceberEventos((short)OrderOriginProvider.iFood);
                if (events != null)
                {
                    qtdEventos = events.Count();
                    // Both counters take the same total, so the message reports the event count in
                    // two of its three slots.
                    qtdIntegrados = events.Count();

                    // Only placed, confirmed, preparation-started and delivered events are handed
                    // on. For example, a batch of 10 events with 4 of these types returns a 4-item
                    // list while both counts still say 10.
                    var statusDesejados = new List<StatusOrderIntegration>
                    {
                        StatusOrderIntegration.PLACED,
                        StatusOrderIntegration.CONFIRMED,
                        StatusOrderIntegration.PREPARATIONSTARTED,
                        StatusOrderIntegration.DELIVERED
                    };

                    pedidosAdicionados = events.Where(p => statusDesejados.Contains(p.Type)).ToList();

                    //Exibir mensagens de erros
                    foreach (var o in events.Where(p => !p.Processed).ToList())
                    {
                        sucesso = false;
                        Logger?.WriteError("ExternalId: " + o.ExternalOrderId + " - Message: " + o.Message);
                    }
                }

                // The resource string receives, in order, the event count, the number of kept
                // events and the integrated count.
                response = new ListResponse<EventoModel>(sucesso, string.Format(Resources.Services.PedidoOnlineRes.EventosPedidosAdicionadosIntegrados, qtdEventos, pedidosAdicionados.Count, qtdIntegrados))
                {
                    Model = pedidosAdicionados,
                };
            }
            catch (System.Net.WebException wex) when (wex.Status == WebExceptionStatus.ProtocolError &&
                                                            (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Forbidden ||
                                                            ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Unauthorized))
            {
                // Reached only for a ProtocolError whose HTTP status is 403 or 401. The filter
                // casts Response to HttpWebResponse, and any other WebException falls through to
                // the general catch at the end.
                response = new ListResponse<EventoModel>(wex, "O acesso à API do iFood não foi autorizado. É necessário refazer o processo de autorização.");
                Logger?.WriteException(wex);

            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                // The order of the catches matters. Network, timeout and cancellation errors get a
                // friendly message and Success false before the general catch, which instead keeps
                // the exception itself in the response.
                response = new ListResponse<EventoModel>(false, "Erro na requisição HTTP ao obter status das lojas. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(hex);
            }
            catch (TimeoutException tex)
            {
                response = new ListResponse<EventoModel>(false, "Tempo de espera foi excedido ao obter status das lojas. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(tex);
            }
            catch (OperationCanceledException oex)
            {
                // TaskCanceledException derives from OperationCanceledException, so canceled tasks
                // also land here.
                response = new ListResponse<EventoModel>(false, "Task foi cancelada ao obter status das lojas. Tente novamente mais tarde.");
                Logger?.WriteException(oex);
            }
            catch (Exception ex)
            {
                response = new ListResponse<EventoModel>(ex);
                Logger?.WriteException(ex);
            }

            return response;
        }

        /// <summary>
        /// Turns the order JSON into a four-column table for display. It adds one row per top-level
        /// item, then subtotal, delivery fee and total rows, and an optional customer note. Text
        /// cells carry markup tags and line breaks for the display side, the quantity column is
        /// always null, and the last column tags the row kind as P, T or O.
        /// </summary>
        public System.Data.DataTable ObterItensPedidoDeliveryHub(string jsonIfood)
        {
            // Created before the try so that a failure still returns a table. If the JSON cannot
            // be read the table has no columns at all, and a failure midway keeps the rows added
            // so far.
            DataTable dt = new DataTable();

            try
            {
                var pedido = JsonConvert.DeserializeObject<PedidoModel>(jsonIfood);


                dt.Columns.Add("name", typeof(string));
                dt.Columns.Add("quantity", typeof(int));
                dt.Columns.Add("price", typeof(decimal));
                dt.Columns.Add("tipo", typeof(string));

                foreach (var i in pedido.Items)
                {
                    var itemComplementos = "";
                    // A zero quantity prints as an empty string, leaving only the name after the
                    // leading space.
                    var qtd = i.Quantity != 0 ? i.Quantity.ToString() : "";
                    itemComplementos = $"<b>{qtd} {i.Name}</b>";
                    if (i.Observations != null)
                    {
                        itemComplementos += $"\r\n<color='Gray'>Obs.: {i.Observations}</color>";
                    }

                    // The item price starts as quantity times unit price, then adds each subitem
                    // and sub-subitem as its own quantity times unit price, not scaled by the
                    // parent's quantity. For example, 2 x 10.00 with one 1 x 3.00 subitem gives
                    // 23.00.
                    decimal precoTotalItem = i.Quantity * i.UnitPrice;

                    //adiciona subitens se existir
                    if (i.SubItens != null)
                    {
                        // Only two nested levels are walked; any subitems below the second level
                        // are neither listed nor priced.
                        foreach (var si in i.SubItens.ToList())
                        {
                            qtd = si.Quantity != 0 ? si.Quantity.ToString() : "";
                            itemComplementos += $"\r\n{qtd} {si.Name}";
                            precoTotalItem += si.Quantity * si.UnitPrice;

                            //adiciona subitens dos subitens se existir
                            if (si.SubItens != null)
                            {
                                foreach (var si2 in si.SubItens.ToList())
                                {
                                    qtd = si2.Quantity != 0 ? si2.Quantity.ToString() : "";
                                    itemComplementos += $"\r\n{qtd} {si2.Name}";
                                    precoTotalItem += si2.Quantity * si2.UnitPrice;
                                }
                            }
                        }
                    }

                    // Top-level items are tagged P. The quantity is already part of the text, so
                    // the quantity column stays null.
                    dt.Rows.Add(itemComplementos, null, precoTotalItem, "P");
                }
                // The leading tabs indent the summary labels. Subtotal and total use tag T, while
                // the delivery fee reuses P.
                dt.Rows.Add($"\t\t{Resources.Services.PedidoOnlineRes.ItensSubTotal}", null, pedido.Total.SubTotal, "T");
                dt.Rows.Add($"\t\t{Resources.Services.PedidoOnlineRes.ItensTaxaEntrega}", null, pedido.Total.DeliveryFee, "P");
                dt.Rows.Add($"\t\t{Resources.Services.PedidoOnlineRes.ItensTotal}", null, pedido.Total.OrderAmount, "T");

                // The note row has neither quantity nor price and is tagged O. It is added only
                // when the note has visible text.
                if (!string.IsNullOrWhiteSpace(pedido.CustomerObservations))
                {
                    dt.Rows.Add($"\r\n<b>Observação do Pedido:</b>\r\n{pedido.CustomerObservations}", null, null, "O");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a caller can tell a failed parse from an order
                // without items only by the missing rows or columns.
                Logger?.WriteException(ex);
            }

            return dt;
        }


        /// <summary>
        /// Posts one DeliveryHub payment method onto an order. It returns true when the method was
        /// recognized and false when it must be entered by hand. The method needs a positive
        /// LocalId that matches a FORMASPAGAMENTO code, and card terms are matched by brand with a
        /// fallback to the operator named Outros. With an open cash register a real payment is
        /// posted; otherwise a planned payment is posted only if habilitaPagamentosPrevistos is
        /// set. A failed acquirer lookup throws out of this method.
        /// </summary>
        public bool AdicionarPagamentoFromDeliveryHub(int codigoPedido, int? codigoCaixa, Method itemPagamentoDeliveryHub, bool habilitaPagamentosPrevistos, ConsumerContext db)
        {
            // The property pattern is false for null as well as for zero or negative ids, which
            // sends those to the manual-entry alert at the end.
            if (itemPagamentoDeliveryHub.LocalId is > 0)
            {
                CALVONO.Consumer.Data.Entities.FORMASPAGAMENTO formaPagto = db.FORMASPAGAMENTO.FirstOrDefault(x => x.CODIGO == itemPagamentoDeliveryHub.LocalId);
                if (formaPagto == null)
                {
                    Logger?.WriteAlert($"Pedido {codigoPedido}: forma de pagamento {itemPagamentoDeliveryHub.LocalId} não foi localizada na base. Pagamento deixado para lançamento manual.");
                    return false;
                }
                var bandeira = itemPagamentoDeliveryHub.Card?.Brand;
                // Operator names are compared case-insensitively with the display name derived
                // from the card brand. A null brand is passed in as an empty string.
                var prazosPfto = formaPagto.FORMAPAGAMENTOPRAZO.FirstOrDefault(p => !p.DATADELETE.HasValue && p.OPERADORACARTAO.NOME.ToLower() == PaymentUtils.GetPaymentBrandName(bandeira ?? "").ToLower());
                // The fallback applies only when the form has at least one active term and none of
                // them matches the brand. A form with no active terms keeps prazosPfto null and
                // posts without a card operator.
                if (formaPagto.FORMAPAGAMENTOPRAZO.Any(p => !p.DATADELETE.HasValue) && prazosPfto == null)
                {
                    prazosPfto = formaPagto.FORMAPAGAMENTOPRAZO.FirstOrDefault(p => !p.DATADELETE.HasValue && p.OPERADORACARTAO.NOME.ToLower() == "Outros".ToLower());
                    // With a brand but no Outros term, the payment is refused. Without a brand and
                    // without an Outros term, posting goes on with no operator set.
                    if (prazosPfto == null && !string.IsNullOrEmpty(bandeira))
                    {
                        Logger?.WriteAlert($"Pedido {codigoPedido}: a forma '{formaPagto.DESCRICAO}' não tem prazo cadastrado para a bandeira '{bandeira}' nem para 'Outros'. Pagamento deixado para lançamento manual.");
                        return false;
                    }
                    // Falling back to Outros with a known brand still posts the payment, but logs
                    // an alert naming the brand that had no term.
                    if (prazosPfto != null && !string.IsNullOrEmpty(bandeira))
                    {
                        Logger?.WriteAlert($"Pedido {codigoPedido}: a bandeira '{bandeira}' não tem prazo cadastrado na forma '{formaPagto.DESCRICAO}'. Pagamento lançado na operadora 'Outros'.");
                    }
                }

                // The open register only decides between a real and a planned payment. The
                // register stored on the payment is the codigoCaixa argument.
                int? codigoCaixaAberto = clsParametros.CodigoCaixaAberto;
                if (codigoCaixaAberto.HasValue)
                {
                    Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel model = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel();
                    model.CodigoPedido = codigoPedido;
                    model.CodigoCaixa = codigoCaixa;
                    model.CodigoFormaPagamento = formaPagto.CODIGO;
                    model.Valor = itemPagamentoDeliveryHub.Value;

                    // Change is ChangeFor minus Value: 50.00 tendered on a 42.00 payment records
                    // 8.00, and a ChangeFor of zero records nothing.
                    if (itemPagamentoDeliveryHub.LocalId == 1) //Dinheiro
                    {
                        //ValorTroco
                        if (itemPagamentoDeliveryHub.Cash != null)
                        {
                            if (itemPagamentoDeliveryHub.Cash.ChangeFor > 0)
                            {
                                model.ValorTroco = (itemPagamentoDeliveryHub.Cash.ChangeFor - itemPagamentoDeliveryHub.Value);
                            }
                        }
                    }

                    model.OperadoraCartao = prazosPfto?.CODIGOOPERADORACARTAO;
                    // Cash gets only the automatic-posting suffix. Other methods are prefixed
                    // according to Prepaid, so a prepaid card yields Pago Online - Lanç. Aut.
                    model.Observacao = (itemPagamentoDeliveryHub.LocalId == 1 ? "" : (itemPagamentoDeliveryHub.Prepaid ? "Pago Online - " : "Levar Máquina - ")) + "Lanç. Aut.";
                    model.PrePago = itemPagamentoDeliveryHub.Prepaid;
                    model.NumeroAutorizacao = itemPagamentoDeliveryHub.Transaction?.AuthorizationCode;
                    // When the transaction names an acquirer document, the acquirer code is looked
                    // up through the db context passed in. A failed lookup throws through
                    // ThrowWhenFalse, and nothing is posted.
                    if (!string.IsNullOrEmpty(itemPagamentoDeliveryHub.Transaction?.AcquirerDocument))
                    {
                        var credenciadoraCartaoService = new Consumer.Services.Financeiro.CredenciadoraCartaoService(null, db);
                        var result = credenciadoraCartaoService.RetornaCredenciadora(itemPagamentoDeliveryHub.Transaction?.AcquirerDocument);
                        result.ThrowWhenFalse();
                        model.CodigoCredenciadoraCartao = result?.Model;
                    }

                    var serviceP = SrvCreator.CriarPagamentoService();
                    // The payment service comes from SrvCreator, and any exception it raises
                    // propagates to the caller.
                    serviceP.AdicionarPagamento(model);

                }
                else if (habilitaPagamentosPrevistos)
                {
                    // Same mapping as the branch above, except that no register code is set and
                    // the record goes through AdicionarPagamentoPrevisto.
                    Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel model = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel();
                    model.CodigoPedido = codigoPedido;
                    model.CodigoFormaPagamento = formaPagto.CODIGO;
                    model.Valor = itemPagamentoDeliveryHub.Value;

                    if (itemPagamentoDeliveryHub.LocalId == 1) //Dinheiro
                    {
                        //ValorTroco
                        if (itemPagamentoDeliveryHub.Cash != null)
                        {
                            if (itemPagamentoDeliveryHub.Cash.ChangeFor > 0)
                            {
                                model.ValorTroco = (itemPagamentoDeliveryHub.Cash.ChangeFor - itemPagamentoDeliveryHub.Value);
                            }
                        }
                    }

                    model.OperadoraCartao = prazosPfto?.CODIGOOPERADORACARTAO;
                    model.Observacao = (itemPagamentoDeliveryHub.LocalId == 1 ? "" : (itemPagamentoDeliveryHub.Prepaid ? "Pago Online - " : "Levar Máquina - ")) + "Lanç. Aut.";
                    model.PrePago = itemPagamentoDeliveryHub.Prepaid;
                    model.NumeroAutorizacao = itemPagamentoDeliveryHub.Transaction?.AuthorizationCode;
                    if (!string.IsNullOrEmpty(itemPagamentoDeliveryHub.Transaction?.AcquirerDocument))
                    {
                        var credenciadoraCartaoService = new Consumer.Services.Financeiro.CredenciadoraCartaoService(null, db);
                        var result = credenciadoraCartaoService.RetornaCredenciadora(itemPagamentoDeliveryHub.Transaction?.AcquirerDocument);
                        result.ThrowWhenFalse();
                        model.CodigoCredenciadoraCartao = result?.Model;
                    }

                    var serviceP = SrvCreator.CriarPagamentoService();
                    serviceP.AdicionarPagamentoPrevisto(model);

                }
                // Also reached when no register is open and planned payments are disabled. So true
                // means the method was recognized, not that a record was written.
                return true;
            }
            else
            {
                // A missing or non-positive LocalId means the hub could not map the method. The
                // description and brand are logged for manual entry.
                Logger?.WriteAlert($"Pedido {codigoPedido}: pagamento '{itemPagamentoDeliveryHub.Description}' (bandeira '{itemPagamentoDeliveryHub.Card?.Brand}') não foi identificado pelo DeliveryHub. Pagamento deixado para lançamento manual.");
            }
            return false;

        }

        /// <summary>
        /// Queries the open status of the stores for the given app. Unlike the other calls in this
        /// class, the provider is passed in rather than fixed to iFood.
        /// </summary>
        public async System.Threading.Tasks.Task<ListResponse<LojaStatusModel>> ObterStatusLoja(OrderOriginProvider app)
        {
            // Preallocated so the catch blocks can fill ErrorMessage. When the awaited call
            // throws, the assignment never happens and this failed response is what comes back.
            ListResponse<LojaStatusModel> result = new ListResponse<LojaStatusModel>() { Success = false };

            try
            {
                result = await BlocoDH.DeliveryHub.ObterStatusLojaAsync(app);
                // A null hub reply becomes a failed response with its own message, so the caller
                // never receives null.
                if (result is null)
                {
                    result = new ListResponse<LojaStatusModel>() { Success = false, ErrorMessage = "Resposta nula ao consultar o status da loja no iFood." };
                }
            }
            catch (System.Net.WebException wex) when (wex.Status == WebExceptionStatus.ProtocolError &&
                                                            (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Forbidden ||
                                                            ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Unauthorized))
            {
                // Only 403 and 401 protocol errors reach this block. The exception is attached so
                // callers can tell an authorization problem from other failures.
                result.ErrorMessage = "O acesso à API do iFood não foi autorizado. É necessário refazer o processo de autorização.";
                result.Exception = wex;
                Logger?.WriteException(wex);

            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                result.ErrorMessage = "Erro na requisição HTTP ao obter status das lojas. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(hex);
            }
            catch (TimeoutException tex)
            {
                result.ErrorMessage = "Tempo de espera foi excedido ao obter status das lojas. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(tex);
            }
            catch (OperationCanceledException oex)
            {
                result.ErrorMessage = "Task foi cancelada ao obter status das lojas. Tente novamente mais tarde.";
                Logger?.WriteException(oex);
            }
            catch (Exception ex)
            {
                // The innermost message is used so that wrapped errors show their root cause to
                // the user.
                result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                result.Exception = ex;
                Logger?.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// Marks the store available (true) or unavailable on iFood through the DeliveryHub. False
        /// when the hub refuses or the call fails (a thrown error is logged; the caller decides
        /// whether a refusal is worth an alert).
        /// </summary>
        public bool IfoodMerchantsAvailablesAtualizarStatus(bool disponivel)
        {
            try
            {
                // Blocks on the asynchronous hub call. GetAwaiter().GetResult() rethrows the
                // original exception rather than an AggregateException, and the catch below logs
                // it.
                var result = BlocoDH.DeliveryHub.AlterarStatusLojaAsync(OrderOriginProvider.iFood, disponivel).GetAwaiter().GetResult();
                // A null reply counts as false, the same as an explicit refusal.
                return result?.Success == true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Asks the hub for the link that starts iFood authorization. Success is true only when a
        /// non-empty link comes back.
        /// </summary>
        public async System.Threading.Tasks.Task<SingleResponse<string>> SolicitarLinkIntegracaoAsync()
        {
            SingleResponse<string> result = new SingleResponse<string>() { Success = false };

            OrderOriginProvider provider = OrderOriginProvider.iFood;
            try
            {
                var link = await BlocoDH.DeliveryHub.SolicitarLinkIntegracao(provider);

                if (!string.IsNullOrEmpty(link))
                {
                    result.Model = link;
                    result.Success = true;
                }
                else
                {
                    // A null or empty link is reported with the provider name taken from the enum
                    // value.
                    result.ErrorMessage = "Não foi retornado o link de integração com o " + provider.ToString() + ". Verifique sua internet e tente novamente mais tarde.";
                }
            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                result.ErrorMessage = "Erro na requisição HTTP ao solicitar link de integração. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(hex);
            }
            catch (TimeoutException tex)
            {
                result.ErrorMessage = "Tempo de espera foi excedido ao solicitar link de integração. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(tex);
            }
            catch (OperationCanceledException oex)
            {
                result.ErrorMessage = "Task foi cancelada ao solicitar link de integração. Tente novamente mais tarde.";
                Logger?.WriteException(oex);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                result.Exception = ex;
                Logger?.WriteException(ex);
            }

            return result;
        }


        /// <summary>
        /// Exchanges the authorization code for an access token through the hub for the given
        /// provider id. A false reply becomes a failed response that asks the user to check the
        /// code. Network, timeout and cancellation exceptions become failed responses with
        /// connection hints.
        /// </summary>
        public async System.Threading.Tasks.Task<ExecutionResponse> AutorizarTokenAcesso(short providerId, string authorizationCode)
        {
            ExecutionResponse result = new ExecutionResponse() { Success = false };

            try
            {
                var res = await BlocoDH.DeliveryHub.AutorizarTokenAcesso(providerId, authorizationCode);

                if (res)
                {
                    result.Success = true;
                    Logger?.WriteInfo("Token iFood autorizado com sucesso.");
                }
                else
                {
                    result.ErrorMessage = "Não foi possível autorizar a integração com o " + OrderOriginProvider.iFood.ToString() + ". Verifique se o código de autorização está correto e tente novamente.";
                }
            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                result.ErrorMessage = "Erro na requisição HTTP ao autorizar o token de acesso. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(hex);
            }
            catch (TimeoutException tex)
            {
                result.ErrorMessage = "Tempo de espera foi excedido ao autorizar o token de acesso. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(tex);
            }
            catch (OperationCanceledException oex)
            {
                result.ErrorMessage = "Task foi cancelada ao autorizar o token de acesso. Tente novamente mais tarde.";
                Logger?.WriteException(oex);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                result.Exception = ex;
                Logger?.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// On success the hub's list response is returned as it is. If the call throws, the
        /// preallocated failed response carries the message instead.
        /// </summary>
        public async System.Threading.Tasks.Task<ListResponse<LojaModel>> ObterLojas()
        {
            ListResponse<LojaModel> result = new ListResponse<LojaModel>() { Success = false };

            try
            {
                result = await BlocoDH.DeliveryHub.ObterLojas(OrderOriginProvider.iFood);
            }
            catch (System.Net.Http.HttpRequestException hex)
            {
                result.ErrorMessage = "Erro na requisição HTTP ao obter as lojas. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(hex);
            }
            catch (TimeoutException tex)
            {
                result.ErrorMessage = "Tempo de espera foi excedido ao obter as lojas. Verifique sua internet e tente novamente mais tarde.";
                Logger?.WriteException(tex);
            }
            catch (OperationCanceledException oex)
            {
                result.ErrorMessage = "Task foi cancelada ao obter as lojas. Tente novamente mais tarde.";
                Logger?.WriteException(oex);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                result.Exception = ex;
                Logger?.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// Sends the selected merchant ids to the hub as one comma-separated string. For example,
        /// ids a and b become "a,b", and an empty list becomes an empty string.
        /// </summary>
        public IExecutionResponse SalvarMerchants(List<string> MerchantsIds)
        {
            IExecutionResponse result = new ExecutionResponse() { Success = false };

            try
            {
                BlocoDH.DeliveryHub.SalvarMerchants(string.Join(",", MerchantsIds));
                // Success means only that the hub call returned without throwing. A null list
                // makes string.Join throw, which ends in the catch.
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.GetInnerMostExceptionMessage();
                result.Exception = ex;
                Logger?.WriteException(ex);
            }

            return result;
        }

        /// <summary>
        /// Posts one iFood payment by translating it with PaymentHelper.GetPara and matching the
        /// resulting form name against FORMASPAGAMENTO descriptions. When a form or card term
        /// cannot be matched, the translation is appended to formasNaoEncontradas for the caller to
        /// report, and nothing is posted. Unlike AdicionarPagamentoFromDeliveryHub, there is no
        /// fallback to an Outros operator and no return value.
        /// </summary>
        public void AdicionarPagamentoFromIfood(int codigoPedido, int? codigoCaixa, Payment payment, List<PaymentTo> formasNaoEncontradas, bool habilitaPagamentosPrevistos, ConsumerContext db)
        {
            PaymentTo formaPagtoTo = PaymentHelper.GetPara(payment);
            // A translation without a form name is skipped silently and is not added to the
            // not-found list.
            if (formaPagtoTo == null || string.IsNullOrEmpty(formaPagtoTo.FormaPagamento))
                return;

            // Matching is case-insensitive and ignores deleted forms. When several forms share a
            // description, the lowest code wins.
            CALVONO.Consumer.Data.Entities.FORMASPAGAMENTO formaPagto = db.FORMASPAGAMENTO.Where(f => f.DESCRICAO.ToLower() == formaPagtoTo.FormaPagamento.ToLower() && !f.DATADELETE.HasValue).OrderBy(r => r.CODIGO).FirstOrDefault();
            if (formaPagto == null)
            {
                formasNaoEncontradas.Add(formaPagtoTo);
                return;
            }

            var prazosPfto = formaPagto.FORMAPAGAMENTOPRAZO.FirstOrDefault(p => !p.DATADELETE.HasValue && p.OPERADORACARTAO.NOME.ToLower() == formaPagtoTo.Bandeira.ToLower());
            // A form with active terms must have one for this brand. A form with no active terms
            // is posted without a card operator.
            if (formaPagto.FORMAPAGAMENTOPRAZO.Any(p => !p.DATADELETE.HasValue) && prazosPfto == null)
            {
                formasNaoEncontradas.Add(formaPagtoTo);
                return;
            }

            int? codigoCaixaAberto = clsParametros.CodigoCaixaAberto;
            if (codigoCaixaAberto.HasValue)
            {
                Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel model = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel();
                model.CodigoPedido = codigoPedido;
                model.CodigoCaixa = codigoCaixa;
                model.CodigoFormaPagamento = formaPagto.CODIGO;
                model.Valor = payment.value;
                // Change is recorded only when the amount tendered exceeds the value: 50.00 on
                // 30.00 gives 20.00, while 30.00 or 0 records nothing.
                if (payment.changeFor > payment.value)
                    model.ValorTroco = payment.changeFor - payment.value;
                model.OperadoraCartao = prazosPfto?.CODIGOOPERADORACARTAO;
                // The code DIN gets no prefix. Other codes are marked as paid online or as needing
                // the card machine, then get the automatic-posting suffix.
                model.Observacao = (payment.code == "DIN" ? "" : (payment.prepaid ? "Pago Online - " : "Levar Máquina - ")) + "Lanç. Aut.";

                var service = SrvCreator.CriarPagamentoService();
                service.AdicionarPagamento(model);
            }
            else if (habilitaPagamentosPrevistos)
            {
                // Planned payment with the same mapping minus the register code. It is used only
                // when no register is open and planned payments are enabled.
                Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel model = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel();
                model.CodigoPedido = codigoPedido;
                model.CodigoFormaPagamento = formaPagto.CODIGO;
                model.Valor = payment.value;
                if (payment.changeFor > payment.value)
                    model.ValorTroco = payment.changeFor - payment.value;
                model.OperadoraCartao = prazosPfto?.CODIGOOPERADORACARTAO;
                model.Observacao = (payment.code == "DIN" ? "" : (payment.prepaid ? "Pago Online - " : "Levar Máquina - ")) + "Lanç. Aut.";

                var service = SrvCreator.CriarPagamentoService();
                service.AdicionarPagamentoPrevisto(model);


            }
        }

        /// <summary>
        /// Retorna a mensagem com as formas de pagamento que não são reconhecidas pelo DeliveryHub.
        /// </summary>
        /// <param name="formasNaoEncontradas"></param>
        /// <returns></returns>
        public string ObterMensagemFormasNaoEncontradasDeliveryHub(List<Method> formasNaoEncontradas, int origem)
        {
            // Starts with a fixed two-line header followed by a blank line. An empty list yields
            // only this header.
            var ss = string.Empty +
                "As opções de pagamentos abaixo não foram identificadas corretamente, por isso não foram lançadas automaticamente." + Environment.NewLine +
                "Entre em contato com nossa equipe. Se desejar corrigir imediatamente, cadastre-as conforme abaixo:" + Environment.NewLine +
                Environment.NewLine;

            // Each unrecognized method becomes a form line, plus a brand line when a card is
            // present, with a blank line between entries. The ONLINE type check and origem feed
            // the name lookup.
            ss += string.Join(Environment.NewLine + Environment.NewLine, formasNaoEncontradas.Select(
                f =>
                    "Forma de Pagamento: " + PaymentUtils.GetPaymentMethodName(f.Description, f.Type == "ONLINE", origem) + " " +
                    (f.Card != null ? Environment.NewLine + "Bandeira: " + PaymentUtils.GetPaymentBrandName(f.Card.Brand) : string.Empty)
            ));

            return ss;
        }

        /// <summary>
        /// Fetches the cancellation reasons for an integrated order. Errors are not logged; only
        /// their message is returned, with Success false.
        /// </summary>
        public async System.Threading.Tasks.Task<ListResponse<CancellationType>> ListaCodigosCancelamentos(int orderIntegrationId)
        {
            var response = new ListResponse<CancellationType>() { Success = false };

            try
            {
                var result = await BlocoDH.DeliveryHub.ListaCodigosCancelamentos(orderIntegrationId);
                response.Success = true;
                response.Model = result;

            }
            catch (Exception ex)
            {
                response.ErrorMessage = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Asks the hub whether delivery is available at the given coordinates. Any exception
        /// becomes a failed response that carries it.
        /// </summary>
        internal async System.Threading.Tasks.Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDelivery(double latitude, double longitude)
        {
            var response = new SingleResponse<LiberacaoDeliveryModel>() { Success = false };

            try
            {
                var result = await BlocoDH.DeliveryHub.ObterLiberacaoDelivery(latitude, longitude);

                response.Success = true;
                response.Model = result;

            }
            catch (Exception ex)
            {
                response = new SingleResponse<LiberacaoDeliveryModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Same question, keyed by an iFood order code instead of by coordinates.
        /// </summary>
        internal async System.Threading.Tasks.Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDelivery(int codPedido)
        {
            var response = new SingleResponse<LiberacaoDeliveryModel>() { Success = false };

            try
            {
                var result = await BlocoDH.DeliveryHub.ObterLiberacaoDelivery(OrderOriginProvider.iFood, codPedido);

                response.Success = true;
                response.Model = result;

            }
            catch (Exception ex)
            {
                response = new SingleResponse<LiberacaoDeliveryModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Gets the delivery tracking for an order. Errors become a failed response without being
        /// logged.
        /// </summary>
        internal async System.Threading.Tasks.Task<SingleResponse<RastreamentoPedidoResponseModel>> ObterRastreamentoEntregaAsync(int codigoPedido)
        {
            var response = new SingleResponse<RastreamentoPedidoResponseModel>() { Success = false };

            try
            {
                var result = await BlocoDH.DeliveryHub.ObterRastreamentoEntrega(codigoPedido);

                response.Success = true;
                response.Model = result;

            }
            catch (Exception ex)
            {
                response = new SingleResponse<RastreamentoPedidoResponseModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Requests a courier for an order. Orders whose origin code is 7 go to the hub by order
        /// code alone. Every other order is rebuilt from its PEDIDOS and DELIVERY records into a
        /// full request with customer, address, coordinates, apportioned items and an optional
        /// payment method. Both paths pass the same log model, and any failure, including a missing
        /// phone or a failed apportionment, is logged and returned as a failed response.
        /// </summary>
        internal async System.Threading.Tasks.Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregaDeliveryAsync(int codPedido, int codUsuario, string cotacaoId, FormaPagamentoEntrega formaPagamento)
        {
            var response = new SingleResponse<RetornoSolicitacaoDeliveryModel>() { Success = false };

            try
            {
                var pedidoDb = Db.PEDIDOS.FirstOrDefault(x => x.CODIGO == codPedido);
                Db.RefreshEntity(pedidoDb);


                // Records the quote, method and amounts, turning missing values into 0. The method
                // text adds the brand after a space only when one is given, so CREDIT with VISA
                // gives CREDIT VISA.
                var log = new LogSobDemandaModel()
                {
                    CodigoPedidoIfood = "",
                    CotacaoId = cotacaoId,
                    MetodoPagamento = formaPagamento?.metodo + (!string.IsNullOrEmpty(formaPagamento?.bandeira) ? " " + formaPagamento?.bandeira : ""),
                    ValorPedido = pedidoDb.VALORTOTAL.ToDecimalOrNull() ?? 0,
                    ValorEntrega = pedidoDb.VALORENTREGA.ToDecimalOrNull() ?? 0,
                    ValorSobDemanda = formaPagamento?.valor.ToDecimalOrNull() ?? 0,
                    Status = "Confirmado",
                };

                // Only this origin-code comparison decides whether the request is built here or
                // left to the hub.
                if (pedidoDb.CODIGOPEDIDOORIGEM == 7)
                {
                    response.Model = await BlocoDH.DeliveryHub.SolicitarEntregador(OrderOriginProvider.iFood, codPedido, codUsuario, formaPagamento, log);
                }
                else
                {
                    var deliveryDb = Db.DELIVERY.FirstOrDefault(x => x.CODIGOPEDIDO == codPedido);
                    Db.RefreshEntity(deliveryDb);

                    // Country code 55 and country BR are fixed. The coordinates come from the
                    // address record linked to the delivery row.
                    var pedidoEntregaModel = new PedidoEntregaModel()
                    {
                        codigoPedido = pedidoDb.CODIGO,
                        cliente = new DeliveryIntegration.Domain.Models.Cliente()
                        {
                            nome = deliveryDb.NOME,
                            telefone = new Telefone()
                            {
                                codigoPais = "55",
                            }
                        },
                        entrega = new Entrega()
                        {
                            taxaRestaurante = pedidoDb.VALORENTREGA.ToDouble(),
                            enderecoEntrega = new EnderecoEntrega()
                            {
                                cep = deliveryDb.CEP.RetornaNumerosApenas(),
                                numero = deliveryDb.NUMERO,
                                rua = deliveryDb.ENDERECO,
                                complemento = deliveryDb.COMPLEMENTO,
                                bairro = deliveryDb.BAIRRO,
                                cidade = deliveryDb.CIDADE,
                                estado = deliveryDb.UF,
                                pais = "BR",
                                referencia = deliveryDb.REFERENCIA,

                                coordenadas = new Coordenadas()
                                {
                                    latitude = deliveryDb.ENDERECODB.LAT.ToDouble(),
                                    longitude = deliveryDb.ENDERECODB.LON.ToDouble()
                                }
                            }
                        },
                    };

                    // Non-digits are stripped first. An empty result aborts with a validation
                    // error, which ends in the catch.
                    var foneprinc = deliveryDb.CONTATOS.FONEPRINCIPAL.RetornaNumerosApenas();
                    if (string.IsNullOrEmpty(foneprinc))
                        throw new RuleValidationException("É necessário que o cliente tenha um telefone principal cadastrado.");

                    // The first two digits become the area code and the rest the number, so
                    // 11987654321 splits into 11 and 987654321. A phone with only one digit makes
                    // Substring throw, which also ends in the catch.
                    pedidoEntregaModel.cliente.telefone.codigoArea = foneprinc.Substring(0, 2);
                    pedidoEntregaModel.cliente.telefone.numero = foneprinc.Substring(2);


                    // Item prices sent to the hub are the apportioned values, not the raw item
                    // totals.
                    var itens = CalcularRateioInternal(codPedido);
                    pedidoEntregaModel.items = new List<ItemPedido>(itens);
                    // A payment is attached only when a method name is given. Its value is the
                    // full order total, not the courier amount.
                    if (formaPagamento != null && !string.IsNullOrEmpty(formaPagamento.metodo))
                    {
                        pedidoEntregaModel.pagamento = new DeliveryIntegration.Domain.Models.Pagamento()
                        {
                            metodos = new List<Metodo>() {
                                new Metodo()
                                {
                                    metodo = formaPagamento.metodo,
                                    tipo = formaPagamento.tipoPagamento,
                                    valor = pedidoDb.VALORTOTAL.ToDouble(),
                                    cartao = new Cartao(){
                                        bandeira =  formaPagamento.bandeira
                                    }
                                }
                            }
                        };
                    }

                    response.Model = await BlocoDH.DeliveryHub.SolicitarEntregaDelivery(pedidoEntregaModel, log);



                }

                // Set only after the hub call returns, so Success true means the request completed
                // without an exception, whatever the returned model holds.
                response.Success = true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<RetornoSolicitacaoDeliveryModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Fetches iFood reviews for a date range, limited by quantidade. Errors become a failed
        /// response without being logged.
        /// </summary>
        internal async System.Threading.Tasks.Task<ListResponse<DeliveryIntegration.Domain.Models.Reviews.AvaliacoesModel>> ObterAvaliacaoAsync(DateTime dataInicial, DateTime dataFinal, int quantidade)
        {
            var response = new ListResponse<DeliveryIntegration.Domain.Models.Reviews.AvaliacoesModel>() { Success = false };

            try
            {
                var result = await BlocoDH.DeliveryHub.ObterAvaliacao(OrderOriginProvider.iFood, dataInicial, dataFinal, quantidade);

                response.Success = true;
                response.Model = result;

            }
            catch (Exception ex)
            {
                response = new ListResponse<DeliveryIntegration.Domain.Models.Reviews.AvaliacoesModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Spreads the order's service charge and discount over its active top-level items with
        /// CalculadoraRateio, so the items sum to the order total minus the delivery fee. Each
        /// share then becomes a hub item. Child and deleted items are left out, the tip is fixed at
        /// 0, and each item gets at least 0.01. An item missing from the apportionment, or a failed
        /// calculation, throws.
        /// </summary>
        private IEnumerable<ItemPedido> CalcularRateioInternal(int codPedido)
        {
            IList<ItemPedido> listaItens = new List<ItemPedido>();

            ItemPedido itemPedido;
            Services.Rateio.ItemRateado<int> itemRateado;

            var pedidoDb = Db.PEDIDOS.FirstOrDefault(x => x.CODIGO == codPedido);
            Db.RefreshEntity(pedidoDb);

            decimal valorAcrescimo = 0;
            decimal valorDesconto = 0;
            decimal valorGorjeta = 0;
            valorAcrescimo = pedidoDb.TOTALSERVICO.ToDecimal();
            valorDesconto = pedidoDb.TOTALDESCONTO.ToDecimal();
            var valorFinal = pedidoDb.VALORTOTAL.ToDecimal() - pedidoDb.VALORENTREGA.ToDecimal();

            // Items go to the calculator in ascending order of total. The same filter is applied
            // again below when building the output.
            IList<Services.Rateio.ItemRateio<int>> itensParaRateio = pedidoDb.ITENSPEDIDO.Where(x => !x.CODIGOPAI.HasValue && !x.DATADELETE.HasValue).OrderBy(r => r.VALORTOTAL.GetValueOrDefault()).Select(r => new Services.Rateio.ItemRateio<int>() { Id = r.CODIGO, ValorBruto = r.VALORTOTAL.GetValueOrDefault() }).ToList();
            var param = new Services.Rateio.CalculadoraRateioParam<int>()
            {
                Itens = itensParaRateio,
                ValorBase = pedidoDb.VALORTOTALITENS.ToDecimal(),
                ValorGorjetaItem = valorGorjeta,
                ValorAcrescimo = valorAcrescimo,
                ValorDesconto = valorDesconto,
                ValorDescontoIcmsDeson = 0,
                ValorFinal = valorFinal,
                ValorMinimoItem = 0.01M,
                ExibirItens = false,
            };

            // ThrowWhenFalse turns a failed calculation into an exception, which
            // SolicitarEntregaDeliveryAsync catches and reports.
            var _calculadoraRateio = new Services.Rateio.CalculadoraRateio<int>(Logger, param);
            var response = _calculadoraRateio.Calcular();
            response.ThrowWhenFalse();
            var itensRateado = response.Model;

            foreach (var item in pedidoDb.ITENSPEDIDO.Where(x => !x.CODIGOPAI.HasValue && !x.DATADELETE.HasValue).ToList())
            {
                itemRateado = itensRateado.Where(r => r.Id == item.CODIGO).FirstOrDefault();

                if (itemRateado == null)
                    throw new Consumer.CommonObjects.RuleValidationException(string.Format("Item {0} não foi rateado.", item.CODIGO));


                // Each item gets a fresh GUID as its id. A quantity of zero or below is sent as 1,
                // so the division below never divides by zero.
                itemPedido = new ItemPedido()
                {
                    id = Guid.NewGuid().ToString(),
                    nome = item.NomeComDetalheQuebraLinha,
                    codigoExterno = "",
                    quantidade = item.QUANTIDADE.ToInt32() > 0 ? item.QUANTIDADE.ToInt32() : 1,
                    precoComplemento = 0,
                    complementos = new List<Complemento>()
                };

                // The unit price is truncated to two decimals, and the cents lost go into
                // precoComplemento. For example, 10.00 over 3 gives 3.33 each and 9.99 in total,
                // leaving a complement of 0.01 so that precoTotal still equals the apportioned
                // value.
                var precoUnitarioTrunc = CALVONO.Common.FormatacaoHelper.Truncar(itemRateado.ValorLiquido / itemPedido.quantidade, 2);
                var precoTotalTrunc = itemPedido.quantidade * precoUnitarioTrunc;
                var precoComplemtTrunc = itemRateado.ValorLiquido - precoTotalTrunc;

                //Preços dos itens, sendo que o preço complemento só deve ser informado caso seja algum item com Maxímo = 1
                itemPedido.precoUnitario = (double)precoUnitarioTrunc;
                itemPedido.preco = (double)precoTotalTrunc;
                itemPedido.precoComplemento = (double)precoComplemtTrunc;
                itemPedido.precoTotal = (double)itemRateado.ValorLiquido;

                listaItens.Add(itemPedido);
            }

            return listaItens;
        }

    }
}
