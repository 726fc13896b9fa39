/*
 * Gathers an order's integration details for display. For MeldaNia or DeliveryHub orders it loads
 * the stored provider JSON, pretty-prints it and builds a text receipt; for a shipment it reports
 * provider, tracking and value. ObterInfoIntegracao and ObterInfoIntegracaoEntrega both use
 * RetornarJsonDeliveryHubInternal, which fetches the OrderIntegration and renders its receipt and
 * event history through ExibirPedidoDeliveryHub. The delivery-area methods only pick the iFood or
 * OpenDelivery client of the online-order service, based on provider. Data services come from
 * SrvCreator and entities from Options.Unit, both from the ServiceUnit base.
 */
using Consumer.Abstractions;
using Consumer.CommonObjects.Responses;
using Consumer.Core.Json;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services.Extensoes;
using Consumer.Services.PedidoOnline;
using Consumer.Services.V20.Pedidos.Formatadores;
using Consumer.Services.V20.Pedidos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using MeldaNia.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Data.Context;
using System;
using System.Linq;
using System.Threading.Tasks;
using ConsumerResource = Consumer.Resources.App.Forms.PedidoEditRes;
using PEDIDOS = CALVONO.Consumer.Data.Entities.PEDIDOS;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Serviço para gerenciar informacoes específicas da integração.
    /// </summary>
    public class IntegracaoPedidoService : ServiceUnit, IIntegracaoPedidoService
    {
        /// <summary>
        /// Montar a entidade de retorno de acordo com as informações do pedido genérico.
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Entidade de retorno com as informações do pedido genérico</returns>
        IntegracaoInfoModel SelecionarIntegracaoInfoDeliveryHubInternal(int codPedido)
        {
            // Loads the DeliveryHub order with its fault items. ThrowWhenFalse is checked before
            // Model is read, so from ObterInfoIntegracao a failed lookup ends in that method's
            // outer catch.
            var srv = SrvCreator?.CriarDeliveryHubDataService();
            var response = srv.BuscarOrderIntegrationPorPedidoItensErro(codPedido);

            response.ThrowWhenFalse();

            var order = response.Model;

            // The provider name is null when the order has no DELIVERYHUBPROVIDER. EmDisputa is
            // true only for the InDispute status; every other status gives false.
            var integracaoInfo = new IntegracaoInfoModel
            {
                ProvedorOrigem = new ProvedorOrigemModel
                {
                    Codigo = order.PROVIDERORIGIN,
                    Nome = order.DELIVERYHUBPROVIDER?.NAME
                },
                Cancelado = order.ISCANCELED,
                PermiteEntrega = order.ISSHIPPABLE,
                ItensNaoIntegrados = new System.Collections.Generic.List<ItemNaoIntegradoModel>(),
                EmDisputa = order.STATUSORDER == StatusOrderIntegration.InDispute
            };

            // Each fault item becomes one entry, in the order FAULTITEMS yields them. With no
            // fault items the list stays empty rather than null.
            foreach (var item in order.FAULTITEMS)
            {
                integracaoInfo.ItensNaoIntegrados.Add(item.MapItemNaoIntegrado());
            }

            return integracaoInfo;
        }

        /// <summary>
        /// Builds the receipt, formatted JSON and provider data for a MeldaNia or DeliveryHub
        /// order. Any exception, including a missing order, is returned inside the response instead
        /// of thrown.
        /// </summary>
        public SingleResponse<IntegracaoInfoModel> ObterInfoIntegracao(int codPedido, bool faultItens)
        {
            try
            {
                var integracaoInfo = new IntegracaoInfoModel();
                ProvedorPedidoModel retorno = null;

                PEDIDOS pedido = Options.Unit.Pedido.Find(codPedido);
                var srv = SrvCreator?.CriarDeliveryHubDataService();

                // Orders that are neither MeldaNia nor DeliveryHub fall through with retorno still
                // null, so the provider fields end up as 0 and "".
                if (pedido.IsMeldaNia())
                {
                    // The origin is the order's own CODIGOPEDIDOORIGEM cast to the enum, while the
                    // DeliveryHub branch always sets DeliveryHub.
                    integracaoInfo.Origem = (PedidoOrigens)pedido.CODIGOPEDIDOORIGEM;
                    retorno = RetornarJsonMeldaNiaInternal(codPedido);

                    var meldaNiaCupom = new FormatadorCupomMeldaNia();
                    // The receipt is formatted again from the raw JSON string, not taken from
                    // retorno.Cupom. An empty Json leaves Cupom untouched.
                    if (!string.IsNullOrEmpty(retorno.Json))
                        integracaoInfo.Cupom = meldaNiaCupom.FormatarPedido(retorno.Json).ToString();

                    // JToken.Parse followed by indented output pretty-prints the stored JSON; for
                    // example {"a":1} becomes three lines with the property indented.
                    if (!string.IsNullOrEmpty(retorno.Json))
                        integracaoInfo.Json = JToken.Parse(retorno.Json).ToString(Formatting.Indented);

                    PEDIDOUTM pedidoUtm = Options.Unit.PedidoUtm.Find(codPedido);
                    // This is a case-insensitive substring test. A SOURCE such as
                    // "meldania-marketplace-app" gives true; a missing UTM row or a null SOURCE
                    // gives false.
                    integracaoInfo.IsMarketplace = pedidoUtm?.SOURCE != null && pedidoUtm.SOURCE.IndexOf("MeldaNia-Marketplace", StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else if (pedido.IsDeliveryHub())
                {
                    // With faultItens, the model is replaced by one that carries the fault items
                    // and the cancel, shipping and dispute flags. The fields set below are written
                    // over it, ProvedorOrigem included.
                    if (faultItens)
                        integracaoInfo = SelecionarIntegracaoInfoDeliveryHubInternal(codPedido);

                    integracaoInfo.Origem = PedidoOrigens.DeliveryHub;

                    var param = new ProvedorParam { CodigoPedido = codPedido };
                    try
                    {
                        retorno = RetornarJsonDeliveryHubInternal(param);
                    }
                    catch (Exception ex)
                    {
                        // On a first failure, the error and the order code are logged and the
                        // thread is blocked for three seconds. The load is then tried once more,
                        // and a second exception escapes to the outer catch.
                        Logger?.WriteException(ex);
                        Logger?.WriteInfo($"Pedido: {codPedido}");
                        System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(3)).Wait();

                        retorno = RetornarJsonDeliveryHubInternal(param);
                    }

                    var deliveryHubCupom = new FormatadorCupomDeliveryHub();
                    // Unlike the MeldaNia path, the receipt is used as
                    // RetornarJsonDeliveryHubInternal built it, status history included.
                    if (!string.IsNullOrEmpty(retorno.Cupom))
                        integracaoInfo.Cupom = retorno.Cupom;
                    if (!string.IsNullOrEmpty(retorno.Json))
                        integracaoInfo.Json = JToken.Parse(retorno.Json).ToString(Formatting.Indented);

                    // JsonOriginal holds the stored original payload next to the processed Json;
                    // each is reindented on its own.
                    if (!string.IsNullOrEmpty(retorno.JsonOriginal))
                        integracaoInfo.JsonOriginal = JToken.Parse(retorno.JsonOriginal).ToString(Formatting.Indented);

                    // Copied as computed from the processed JSON: true when its customer has no
                    // LocalId.
                    integracaoInfo.PrimeiroPedido = retorno.PrimeiroPedido;
                }

                integracaoInfo.ProvedorOrigem.Codigo = retorno?.ProvedorOrigem.Codigo ?? 0;
                integracaoInfo.ProvedorOrigem.Nome = retorno?.ProvedorOrigem?.Nome ?? "";
                integracaoInfo.AgendadoPara = retorno?.AgendadoPara;

                return new SingleResponse<IntegracaoInfoModel>(integracaoInfo);
            }
            catch (Exception ex)
            {
                return new SingleResponse<IntegracaoInfoModel>(ex);
            }
        }

        /// <summary>
        /// Converter a entidade do pedido genérico para formatar a informação e retornar na entidade
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Entidade de retorno com as informações do pedido genérico</returns>
        ProvedorPedidoModel RetornarJsonMeldaNiaInternal(int codPedido)
        {
            // Returns this model with no Json when the order has no MeldaNia record, which callers
            // treat as "nothing to show".
            var retorno = new ProvedorPedidoModel(ProvedoresOrigem.MeldaNia);

            // Lists the MeldaNia record codes linked to the order, and only the first one is
            // loaded. For example, codes [15] give PrimeiroPedido true and load record 15; codes
            // [15, 22] give false and still load only 15.
            var md = Options.Unit.MeldaNiaPedido.ListarCodigoPorPedido(codPedido);

            if (md.Count() == 0)
                return retorno;

            var meldaNiaPedido = Options.Unit.MeldaNiaPedido.Find(md.FirstOrDefault())!;
            if (meldaNiaPedido == null)
                return retorno;

            // First order means exactly one MeldaNia record is linked to this order code.
            retorno.PrimeiroPedido = md.Count() == 1;

            // Json and Cupom are set together, so an empty stored JSON leaves both empty.
            if (!string.IsNullOrEmpty(meldaNiaPedido.JSON))
            {
                retorno.Json = meldaNiaPedido.JSON;
                retorno.Cupom = ExibirPedidoMeldaNia(meldaNiaPedido.JSON);
            }

            return retorno;
        }

        ProvedorPedidoModel RetornarJsonDeliveryHubInternal(ProvedorParam param)
        {
            // Built without a provider argument, unlike the MeldaNia path; ProvedorOrigem is
            // filled from the order below.
            var retorno = new ProvedorPedidoModel();

            var srv = SrvCreator?.CriarDeliveryHubDataService();
            SingleResponse<OrderIntegration> response = null;

            // CodigoPedido is checked first, so when both codes are set the order code wins and
            // CodigoOrderIntegration is ignored.
            if (param.CodigoPedido.HasValue)
            {
                response = srv.BuscarOrderIntegrationPorPedidoWithIncludes(param.CodigoPedido.Value);
            }
            else if (param.CodigoOrderIntegration.HasValue)
            {
                response = srv.BuscarOrderIntegration(param.CodigoOrderIntegration.Value);
            }
            else
            {
                response.ErrorMessage = "Parametro inválido.";
            }
            // ThrowWhenFalse is checked before Model is used; in ObterInfoIntegracao an exception
            // leaving this method triggers the single retry.
            response.ThrowWhenFalse();

            var order = response.Model;

            retorno.ProvedorOrigem.Codigo = order.PROVIDERORIGIN;

            // An order of MeldaNia origin gets the fixed name "MeldaNia". Other providers take the
            // name from the related DELIVERYHUBPROVIDER, or null when it isn't loaded.
            if (order.PROVIDERORIGIN == (short)OrderOriginProvider.MeldaNia)
            {
                retorno.ProvedorOrigem.Nome = "MeldaNia";
            }
            else
            {
                retorno.ProvedorOrigem.Nome = order.DELIVERYHUBPROVIDER?.NAME;
            }

            // Json, JsonOriginal, PrimeiroPedido and Cupom are filled only when both the processed
            // and the original JSON are non-empty. If either is missing, only the provider fields
            // are set.
            if (!string.IsNullOrEmpty(order.JSON?.PROCESSEDJSON))
            {
                if (!string.IsNullOrEmpty(order.JSON?.ORIGINALJSON))
                {
                    retorno.Json = order.JSON.PROCESSEDJSON;
                    retorno.JsonOriginal = order.JSON.ORIGINALJSON;

                    try
                    {
                        // If the processed JSON doesn't deserialise into PedidoModel, the
                        // exception is swallowed and PrimeiroPedido keeps its default.
                        var pedido = JsonConvert.DeserializeObject<PedidoModel>(order.JSON.PROCESSEDJSON);
                        retorno.PrimeiroPedido = pedido?.Customer?.LocalId == null;
                    }
                    catch
                    {

                    }

                    // The receipt is rendered from the processed JSON plus the order's event
                    // history. Rendering errors come back as text, not as exceptions.
                    retorno.Cupom = ExibirPedidoDeliveryHub(order.JSON.PROCESSEDJSON, order);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Converter a entidade do pedido genérico para formatar a informação e retornar no cupom.
        /// </summary>
        /// <param name="pedidoJson">JSON do pedido armazenado na tabela genérica</param>
        /// <returns>Entidade de retorno com as informações do pedido genérico</returns>
        string ExibirPedidoMeldaNia(string pedidoJson)
        {
            string retorno;
            try
            {
                // Deserialises into the MeldaNia DTO and formats it. Any failure, from bad JSON or
                // from the formatter, is logged and replaced by a fixed error text, so callers
                // still get a string.
                var pedidoMD = JsonConvert.DeserializeObject<MdPedidoDto>(pedidoJson);
                var formatador = new FormatadorCupomMeldaNia();
                retorno = formatador.FormatarPedido(pedidoMD).ToString();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = "Erro ao gerar o cupom";
            }

            return retorno;
        }

        string ExibirPedidoDeliveryHub(string pedidoJson, OrderIntegration order)
        {
            string retorno;
            try
            {
                var pedidoDH = JsonConvert.DeserializeObject<PedidoModel>(pedidoJson);
                // The formatter gets this service's Logger, so it writes to the same log.
                var formatador = new FormatadorCupomDeliveryHub { Logger = Logger };
                var cupom = formatador.FormatarPedido(pedidoDH);
                // A blank line and the history heading from the resource file separate the receipt
                // from the status list.
                cupom.AppendLine();
                cupom.AppendLine(ConsumerResource.HistoricoStatus);

                // Events are listed oldest first by INSERTEDAT, one line each, formatted as
                // "timestamp - status description".
                foreach (var evento in order.EVENTS.OrderBy(e => e.INSERTEDAT))
                {
                    var status = evento.STATUSORDER.GetDescription().ToString();
                    cupom.AppendLine($"{evento.INSERTEDAT} - {status}");

                    // The substring search is only a pre-check. DETAILS is then parsed as a JSON
                    // object and its HANDSHAKE_CODE value is printed between blank lines; for
                    // example {"HANDSHAKE_CODE":"4821"} adds "Código de devolução: 4821".
                    if (evento.DETAILS?.Contains("HANDSHAKE_CODE") ?? false)
                    {
                        JObject o = JObject.Parse(evento.DETAILS);

                        var handshakeCode = o["HANDSHAKE_CODE"].ToString();

                        cupom.AppendLine("");
                        cupom.AppendLine("Código de devolução: " + handshakeCode);
                        cupom.AppendLine("");
                    }
                }

                retorno = cupom.ToString();
            }
            catch (JsonReaderException ex)
            {
                Logger?.WriteException(ex);
                Logger?.WriteInfo(pedidoJson);
                retorno = "Erro ao gerar o cupom (JSON)";
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                retorno = "Erro ao gerar o cupom";
            }

            return retorno;
        }

        /// <summary>
        /// Obter as informações relacionadas a entrega de um pedido que foi negociado com o iFood.
        /// Integração Entrega iFood
        /// </summary>
        /// <param name="codPedido">Código do pedido</param>
        /// <returns>Informações da integração</returns>
        public SingleResponse<IntegracaoEntregaInfoModel> ObterInfoIntegracaoEntrega(int codPedido)
        {
            // Starts as a failure. If the shipping lookup fails or finds nothing, this is returned
            // with Success false and no model or exception.
            var retorno = new SingleResponse<IntegracaoEntregaInfoModel> { Success = false };
            try
            {
                var integracaoEntregaInfo = new IntegracaoEntregaInfoModel();

                var srv = SrvCreator?.CriarDeliveryHubDataService();
                var shippingResponse = srv.SelectEntregaPorPedido(codPedido);
                if (shippingResponse.Success && shippingResponse.Model != null)
                {
                    integracaoEntregaInfo.ProvedorOrigem.Codigo = shippingResponse.Model.PROVIDERORIGIN;
                    integracaoEntregaInfo.SubProviderId = shippingResponse.Model.SUBPROVIDERID;
                    integracaoEntregaInfo.UrlRastreio = shippingResponse.Model.TRACKINGURL;
                    integracaoEntregaInfo.Valor = shippingResponse.Model.VALUE;
                    integracaoEntregaInfo.OrderIntegrationId = shippingResponse.Model.ORDERINTEGRATIONID;
                    integracaoEntregaInfo.FormaPagamento = shippingResponse.Model.METHOD;
                    integracaoEntregaInfo.Bandeira = shippingResponse.Model.BRAND;

                    // Only iFood and the three listed OpenDelivery sub-providers get a display
                    // name. Any other provider or sub-provider leaves ProvedorOrigem.Nome unset.
                    switch (shippingResponse.Model.PROVIDERORIGIN)
                    {
                        case (short)OrderOriginProvider.iFood:
                            integracaoEntregaInfo.ProvedorOrigem.Nome = "iFood Sob Demanda";
                            break;
                        case (short)OrderOriginProvider.OpenDelivery:
                            {
                                switch (shippingResponse.Model.SUBPROVIDERID)
                                {
                                    case (short)OpenDeliveryOriginProvider.PicknGo:
                                        integracaoEntregaInfo.ProvedorOrigem.Nome = "Pick'n Go";
                                        break;
                                    case (short)OpenDeliveryOriginProvider.Logical:
                                        integracaoEntregaInfo.ProvedorOrigem.Nome = "Logical";
                                        break;
                                    case (short)OpenDeliveryOriginProvider.FoodEasy:
                                        integracaoEntregaInfo.ProvedorOrigem.Nome = "Foody Delivery";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                    }

                    // Once the shipment is tied to an OrderIntegration, its JSON is loaded by that
                    // integration code, not by the order code, since CodigoPedido stays unset in
                    // the parameter.
                    if (integracaoEntregaInfo.OrderIntegrationId.HasValue)
                    {
                        ProvedorPedidoModel retornoJson = null;
                        var param = new ProvedorParam { CodigoOrderIntegration = integracaoEntregaInfo.OrderIntegrationId };
                        // There is no retry here, unlike ObterInfoIntegracao. A failure goes
                        // straight to the catch below and the whole result becomes an error.
                        retornoJson = RetornarJsonDeliveryHubInternal(param);

                        var deliveryHubCupom = new FormatadorCupomDeliveryHub { Logger = Logger };
                        if (!string.IsNullOrEmpty(retornoJson.Json))
                            integracaoEntregaInfo.Cupom = deliveryHubCupom.FormatarPedido(retornoJson).ToString();
                        if (!string.IsNullOrEmpty(retornoJson.Json))
                            integracaoEntregaInfo.Json = JToken.Parse(retornoJson.Json).ToString(Formatting.Indented);
                        if (!string.IsNullOrEmpty(retornoJson.JsonOriginal))
                            integracaoEntregaInfo.JsonOriginal = JToken.Parse(retornoJson.JsonOriginal).ToString(Formatting.Indented);
                    }
                    else
                    {
                        // Without an integration code the shipment is still reported as a success,
                        // with this message as the receipt.
                        integracaoEntregaInfo.Cupom = "Entrega ainda não confirmada pelo iFood";
                    }

                    retorno.Success = true;
                    retorno.Model = integracaoEntregaInfo;
                }
            }
            catch (Exception ex)
            {
                // Any exception replaces the prepared failure with an error response built from
                // it.
                retorno = new SingleResponse<IntegracaoEntregaInfoModel>(ex);
            }
            return retorno;
        }


        #region AREA DE ENTREGA

        /// <summary>
        /// Obter a liberacao da entrega diretamente no iFood. Utilizado somente para situações que não existe 
        /// consumo no pedido. Exemplo: tela de telefone para informar o endereço de entrega
        /// Integração Entrega Provedores Pedidos Online.
        /// </summary>
        /// <param name="provider">Provedor de origem do pedido</param>
        /// <param name="subProvider">Sub-provedor de origem do pedido</param>
        /// <param name="latitude">Latitude do endereço</param>
        /// <param name="longitude">Longitude do endereço</param>
        /// <returns>Dados da liberação</returns>
        public async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(
            OrderOriginProvider provider,
            OpenDeliveryOriginProvider? subProvider,
            double latitude,
            double longitude)
        {
            var pedidoOnline = SrvCreator?.CriarPedidoOnlineService();
            // The coordinates go to the iFood client of the online-order service.
            return await pedidoOnline.IFood.ObterLiberacaoDelivery(latitude, longitude);
        }

        /// <summary>
        /// Obter a liberacao da entrega no pedido genérico. 
        /// Integração Entrega Provedores Pedidos Online.
        /// </summary>
        /// <param name="provider">Provedor origem do pedido</param>
        /// <param name="subProvider">Sub-provedor origem do pedido</param> 
        /// <param name="codPedido">Código do pedido do Consumer</param>
        /// <returns>Dados da liberação</returns>
        public async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(
            OrderOriginProvider provider,
            OpenDeliveryOriginProvider? subProvider,
            int codPedido)
        {
            SingleResponse<LiberacaoDeliveryModel> retorno = null;

            var pedidoOnline = SrvCreator?.CriarPedidoOnlineService();
            // Routing has two branches. iFood goes to the iFood client; every other provider goes
            // to OpenDelivery with subProvider, which may be null.
            if (provider == OrderOriginProvider.iFood)
            {
                retorno = await pedidoOnline.IFood.ObterLiberacaoDelivery(codPedido);
            }
            else
            {
                retorno = await pedidoOnline.OpenDelivery.ObterLiberacaoDeliveryAsync(codPedido, subProvider);
            }

            return retorno;
        }

        /// <summary>
        /// Solicitar a entrega a partir das informações obtidas na liberação de entrega.
        /// Integração Entrega Provedores Pedidos Online.
        /// </summary>
        /// <param name="codPedido">Código do pedido do Consumer</param>
        /// <param name="cotacaoId">Codigo da cotação da entrega</param>
        /// <param name="formaPagamento">Forma de pagamento do pedido</param>
        /// <returns>Resultado da solicitação de entrega</returns>
        public async Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregaDeliveryAsync(
            OrderOriginProvider provider,
            OpenDeliveryOriginProvider? subProvider,
            int codPedido,
            int codUsuario,
            string cotacaoId,
            FormaPagamentoEntrega formaPagamento)
        {
            var pedidoOnline = SrvCreator?.CriarPedidoOnlineService();
            SingleResponse<RetornoSolicitacaoDeliveryModel> retorno = null;

            // Uses the same routing as the order-based ObterLiberacaoDeliveryAsync; only the
            // OpenDelivery call receives subProvider.
            if (provider == OrderOriginProvider.iFood)
            {
                retorno = await pedidoOnline.IFood.SolicitarEntregaDeliveryAsync(codPedido, codUsuario, cotacaoId, formaPagamento);
            }
            else
            {
                retorno = await pedidoOnline.OpenDelivery.SolicitarEntregadorAsync(codPedido, codUsuario, cotacaoId, formaPagamento, subProvider);
            }

            return retorno;
        }
        #endregion

        /// <summary>
        /// Obtenção do link de rastreamento da entrega
        /// </summary>
        /// <param name="codPedido"></param>
        /// <returns></returns>
        public async Task<SingleResponse<RastreamentoPedidoResponseModel>> ObterRastreamentoEntregaAsync(int codPedido)
        {
            var pedidoOnline = SrvCreator?.CriarPedidoOnlineService();
            // Tracking is always requested from the iFood client.
            return await pedidoOnline.IFood.ObterRastreamentoEntregaAsync(codPedido);
        }
    }
}
