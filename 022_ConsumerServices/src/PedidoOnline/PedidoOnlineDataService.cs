/*
 * Collects the online orders still waiting to become sales, for one delivery provider at a time,
 * and finds the local customer behind a selected order. RetornaListaPedidosPendentes picks one
 * private lister by provider code. MeldaNia orders are read from the MELDANIAPEDIDO table and
 * parsed by DesserializarPedidoMeldaNia. iFood, Didi, Keeta, OpenDelivery and the fallback API
 * provider are read through the delivery hub data service. Each lister turns raw records into
 * PedidoOnlineViewModel rows, and the hub listers also mark already integrated orders as resolved.
 * Failures are caught and returned inside a SingleResponse, and unreadable MeldaNia JSON is logged
 * once per process through a shared static set.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Services.Config;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Entities;
using CONTATOS = CALVONO.Consumer.Data.Entities.CONTATOS;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using MeldaNia.Dto;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Consumer.Logs.Observability;
using Consumer.Services.PedidoOnline.Integracoes.Providers;

namespace Consumer.Services.PedidoOnline
{
    /// <summary>
    /// Each public method catches its own exceptions and returns them inside a SingleResponse
    /// instead of rethrowing, so callers must check the response rather than rely on try/catch.
    /// </summary>
    public class PedidoOnlineDataService : ServiceContext
    {
        /// <summary>
        /// Process-wide set of invalid MeldaNia orders already logged, keyed by
        /// "CODIGOPEDIDOMELDANIA|GUIDPEDIDOMELDANIA". Only its keys matter; the byte value is
        /// always 0. It is static and never cleared, so each bad record is logged once per process
        /// even across service instances and repeated refreshes.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte> _pedidosMeldaNiaInvalidosRegistrados = new ConcurrentDictionary<string, byte>();

        /// <summary>
        /// Verifica se o objeto pedido tem um cliente associado
        /// </summary>
        public SingleResponse<int?> TentarLocalizarCliente(PedidoOnlineViewModel PedidoSelecionado)
        {
            // The result is the CODIGO of the matched contact, or null. Null means either no order
            // or no acceptable match, and both come back as a normal response. Only parsing or
            // database errors produce an exception response.
            try
            {
                // A null order is not an error: it returns a successful response with a null code,
                // the same as "customer not found".
                if (PedidoSelecionado == null)
                    return new SingleResponse<int?>(null);

                CONTATOS cliente = null;

                // Only the MeldaNia and DeliveryHub origins are handled. An order of any other
                // origin falls through with cliente still null.
                if (PedidoSelecionado.OrigemPedido == OrigemPedidoOnline.MeldaNia)
                {
                    // A parse error here, or a null member reached while reading the DTO, is
                    // caught below and returned as an exception response.
                    var _jsonMd = JsonConvert.DeserializeObject<MdPedidoDto>(PedidoSelecionado.Json);
                    // The consumer code is turned into text because the integration table stores
                    // CODIGOINTEGRACAO as a string compared against this key.
                    var keyCodigoConsumidor = _jsonMd.CodigoConsumidor.ToString();
                    var email = _jsonMd.MdClienteDto.Email;
                    // The phone is formatted before use, so both the emptiness check and the phone
                    // lookup see the formatted value rather than the raw Telefone01.
                    var telefone = Helper.FormatarTelefone(_jsonMd.MdClienteDto.Telefone01);

                    //verifica se o cliente já possui integração com o meldania
                    var integracao = Db.CLIENTEINTEGRACAO.FirstOrDefault(x => x.ORIGEM == "meldania" && x.CODIGOINTEGRACAO == keyCodigoConsumidor && !x.DATADELETE.HasValue);

                    // An active link for this consumer code (ORIGEM "meldania", no DATADELETE)
                    // decides the customer outright, and email or phone are never consulted.
                    if (integracao != null)
                        cliente = integracao.CONTATOS;
                    //verifica se o email/telefone existe em algum usuario que não possui integração
                    else
                    {
                        // Email is tried first. The phone lookup runs only when email is blank or
                        // matched nothing.
                        if(!string.IsNullOrEmpty(email))
                            cliente = Db.CONTATOS.RetornarPrimeiroClientePorEmail(_jsonMd.MdClienteDto.Email);

                        if (cliente == null && !string.IsNullOrEmpty(telefone))
                            cliente = Db.CONTATOS.RetornarPrimeiroClientePorTelefone(telefone);

                        // A contact found by email or phone is dropped if it already has an active
                        // meldania link. That link must belong to a different consumer code, since
                        // the lookup above found none for this one. Example: code 123 has no link
                        // and the email matches contact 45, which is linked to code 999, so the
                        // result is null.
                        if (cliente != null)
                            if (Db.CLIENTEINTEGRACAO.Any(x => x.CODIGOCONTATO == cliente.CODIGO && x.ORIGEM == "meldania" && !x.DATADELETE.HasValue))
                                cliente = null;
                    }
                }
                else if (PedidoSelecionado.OrigemPedido == OrigemPedidoOnline.DeliveryHub)
                {
                    // DeliveryHub orders carry the local contact code in Customer.LocalId, so no
                    // email or phone matching is done for this origin.
                    var _jsonMd = JsonConvert.DeserializeObject<PedidoModel>(PedidoSelecionado.Json);
                    var keyCodigoConsumidor = _jsonMd.Customer?.LocalId;

                    // The LocalId is matched directly against CONTATOS.CODIGO, and soft-deleted
                    // contacts (DATADELETE set) are excluded.
                    cliente = Db.CONTATOS.FirstOrDefault(x => x.CODIGO == keyCodigoConsumidor && !x.DATADELETE.HasValue);
                }

                return new SingleResponse<int?>(cliente?.CODIGO);
            }
            catch (Exception ex)
            {
                // Logger is accessed with ?. because it may be null. The exception still reaches
                // the caller through the response.
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Retorna a lista de pedidos pendentes do provedor informado, que ainda não foram lançados como venda
        /// </summary>
        public SingleResponse<RetornoPedidosOnline> RetornaListaPedidosPendentes(short provider)
        {
            // The response is built before any work and is always returned, never thrown.
            // Model.Area starts at Sucesso and is overwritten only by a failing provider branch.
            var retorno = new SingleResponse<RetornoPedidosOnline>();
            retorno.Model = new RetornoPedidosOnline { Area = AreaPedidoOnline.Sucesso };
            var listaPedidos = new List<PedidoOnlineViewModel>();
            // sucesso becomes false on any caught failure, including the configuration read at the
            // end, and is copied to retorno.Success.
            bool sucesso = true;
            List<string> errorMessages = new List<string>();


            // Pedidos MeldaNia
            if (provider == (short)OrderOriginProvider.MeldaNia)
            {
                try
                {
                    var listaPedidosMeldaNia = ListarPedidosPendentesMeldaNiaInternal();
                    listaPedidos.AddRange(listaPedidosMeldaNia);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    // MeldaNia failures set ErroMeldaNia directly, while the hub providers use
                    // ErroDeliveryHub and the API branch uses ErroApiTerceiro.
                    retorno.Model.Area = AreaPedidoOnline.ErroMeldaNia;
                    Logger?.WriteException(ex);
                    Logs.Observability.CustomObservability.LogException(ex, "PedidoOnlineDataService.RetornaListaPedidosPendentes (MeldaNia)");
                }
            }

            // Pedidos e negociações iFood
            else if (provider == (short)OrderOriginProvider.IFood)
            {
                try
                {
                    var listaPedidosIFood = ListarPedidosPendentesIFoodInternal();
                    listaPedidos.AddRange(listaPedidosIFood);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    retorno.Model.Area = retorno.Model.Area == AreaPedidoOnline.Sucesso ? AreaPedidoOnline.ErroDeliveryHub : AreaPedidoOnline.Todos;
                    Logger?.WriteException(ex);
                    Logs.Observability.CustomObservability.LogException(ex, "PedidoOnlineDataService.RetornaListaPedidosPendentes (iFood)");
                }
            }

            // Pedidos e negociações didi
            else if (provider == (short)OrderOriginProvider.Didi)
            {
                try
                {
                    // Didi, Keeta, OpenDelivery and API failures are written only to Logger.
                    // Unlike MeldaNia and iFood, they are not sent to CustomObservability.
                    var listaPedidosIFood = ListarPedidosPendentesDidiInternal();
                    listaPedidos.AddRange(listaPedidosIFood);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    retorno.Model.Area = retorno.Model.Area == AreaPedidoOnline.Sucesso ? AreaPedidoOnline.ErroDeliveryHub : AreaPedidoOnline.Todos;
                    Logger?.WriteException(ex);
                }
            }
            // Pedidos e negociações Keeta
            else if (provider == (short)OrderOriginProvider.Keeta)
            {
                try
                {
                    // Keeta uses the same listing pattern and the same error handling as Didi.
                    var listaPedidosKeeta = ListarPedidosPendentesKeetaInternal();
                    listaPedidos.AddRange(listaPedidosKeeta);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    retorno.Model.Area = retorno.Model.Area == AreaPedidoOnline.Sucesso ? AreaPedidoOnline.ErroDeliveryHub : AreaPedidoOnline.Todos;
                    Logger?.WriteException(ex);
                }
            }
            // Pedidos e negociações OpenDelivery
            else if (provider == (short)OrderOriginProvider.OpenDelivery)
            {
                try
                {
                    // OpenDelivery uses the same pattern as Didi: new orders plus cancellation
                    // requests, with no dispute lookup.
                    var listaPedidosOpenDelivery = ListarPedidosPendentesOpenDeliveryInternal();
                    listaPedidos.AddRange(listaPedidosOpenDelivery);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    retorno.Model.Area = retorno.Model.Area == AreaPedidoOnline.Sucesso ? AreaPedidoOnline.ErroDeliveryHub : AreaPedidoOnline.Todos;
                    Logger?.WriteException(ex);
                }
            }
            else
            {
                try
                {
                    // Reached for any unrecognised provider code. The lister returns an empty list
                    // when no API provider is configured.
                    var listaPedidosApi = ListarPedidosPendentesApiInternal();
                    listaPedidos.AddRange(listaPedidosApi);
                }
                catch (Exception ex)
                {
                    sucesso = false;
                    errorMessages.Add(ex.Message);
                    retorno.Exception = ex;
                    retorno.Model.Area = retorno.Model.Area == AreaPedidoOnline.Sucesso ? AreaPedidoOnline.ErroApiTerceiro : AreaPedidoOnline.Todos;
                    Logger?.WriteException(ex);
                }
            }

            // The alert parameter is read even when the provider listing failed, so a failed call
            // still refreshes it.
            try
            {
                var configSrv = new ConfiguracaoService(Logger, Db);

                // TempoAntecedenciaParametro is a static property, so this value is shared by
                // every PedidoOnlineViewModel in the process and is set again on each call.
                PedidoOnlineViewModel.TempoAntecedenciaParametro = configSrv.RetornarConfiguracao<int>(ParametrosEnum.PedidosAgendadosAlertaEmMinutos).Model;
            }
            catch (Exception ex)
            {
                // A configuration failure sets Success to false and adds a message, but leaves
                // Area and Exception as they were.
                sucesso = false;
                errorMessages.Add(ex.Message);
                Logger?.WriteException(ex);
            }

            retorno.Success = sucesso;
            // A lister that throws adds nothing, because AddRange runs only after it returns. A
            // failed provider call therefore returns an empty Pedidos list alongside the error.
            retorno.Model.Pedidos = listaPedidos;
            retorno.ErrorMessages = errorMessages;

            return retorno;
        }

        /// <summary>
        /// Looks up one MeldaNia order by its numeric code. No matching row gives a successful
        /// response with a null model.
        /// </summary>
        public SingleResponse<PedidoOnlineViewModel> SelecionarPedidoMeldaNia(long codPedMD)
        {
            try
            {
                PedidoOnlineViewModel pedidoRetorno = null;
                // The lookup is read-only (AsNoTracking) and takes the first match. Unlike the
                // pending list, it does not exclude soft-deleted rows or rows already linked to a
                // consumer order.
                var pedido = Db.MELDANIAPEDIDO.AsNoTracking().Where(r => r.CODIGOPEDIDOMELDANIA == codPedMD).FirstOrDefault();
                if (pedido != null)
                {
                    // Unreadable JSON is not skipped here. It is raised as an
                    // InvalidOperationException with the parse exception as inner exception, and
                    // the catch below returns it in the response. No logging or recovery
                    // scheduling happens on this path.
                    var pedidoMeldaNia = DesserializarPedidoMeldaNia(
                        pedido.JSON,
                        out var motivoJson,
                        out var excecaoJson);

                    if (pedidoMeldaNia == null)
                    {
                        throw new InvalidOperationException(
                            $"O JSON do pedido MeldaNia {codPedMD} é inválido: {motivoJson}.",
                            excecaoJson);
                    }

                    // CodigoPedido is the GUID string, not the numeric code used for the lookup.
                    // The order time is DataEfetuado, falling back to DATAINSERT, converted by
                    // FromBrasiliaTimeToLocal. Status is derived from the numeric STATUS column.
                    pedidoRetorno = new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.GUIDPEDIDOMELDANIA,
                        ProviderId = (short)OrderOriginProvider.MeldaNia,
                        ProviderName = OrderOriginProvider.MeldaNia.ToString(),
                        DataHoraPedido = pedidoMeldaNia.DataEfetuado.GetValueOrDefault(pedido.DATAINSERT).FromBrasiliaTimeToLocal(),
                        Json = pedido.JSON,
                        OrigemPedido = OrigemPedidoOnline.MeldaNia,
                        Status = MeldaNiaIntegracaoService.RetornaDescricaoStatusMeldaNia(pedido.STATUS.ToInt32()),
                    };
                }

                return new SingleResponse<PedidoOnlineViewModel>(pedidoRetorno);
            }
            catch (Exception ex)
            {
                // This catch does not log, so the exception reaches only the caller through the
                // response.
                return new SingleResponse<PedidoOnlineViewModel>(ex);
            }
        }

        /// <summary>
        /// Loads one hub order with its related records by ID. Status is always "Novo pedido",
        /// whatever state the order is in.
        /// </summary>
        public SingleResponse<PedidoOnlineViewModel> SelecionarPedidoDeliveryHub(int idOrderInteg)
        {
            try
            {
                PedidoOnlineViewModel pedidoRetorno = null;
                var _pedido = SrvCreator.CriarDeliveryHubDataService().SelectWithIncludes(idOrderInteg);

                if (_pedido != null)
                {
                    // Json falls back to an empty string when the order has no JSON record, so
                    // callers do not get null here.
                    pedidoRetorno = new PedidoOnlineViewModel()
                    {
                        CodigoPedido = _pedido.ID.ToString(),
                        DataHoraPedido = _pedido.INSERTEDAT,
                        Json = _pedido.JSON?.PROCESSEDJSON ?? "",
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        Status = "Novo pedido",
                    };

                    // The provider name is available only when the DELIVERYHUBPROVIDER navigation
                    // is loaded. Otherwise only ProviderId is filled, from PROVIDERORIGIN, and
                    // ProviderName stays unset.
                    if (_pedido.DELIVERYHUBPROVIDER != null)
                    {
                        pedidoRetorno.ProviderId = _pedido.DELIVERYHUBPROVIDER.ID;
                        pedidoRetorno.ProviderName = _pedido.DELIVERYHUBPROVIDER.NAME;
                    }
                    else
                    {
                        pedidoRetorno.ProviderId = _pedido.PROVIDERORIGIN;
                    }
                }

                return new SingleResponse<PedidoOnlineViewModel>(pedidoRetorno);
            }
            catch (Exception ex)
            {
                return new SingleResponse<PedidoOnlineViewModel>(ex);
            }
        }

        /// <summary>
        /// Busca no banco de dados os pedidos MeldaNia que ainda não foram integrados
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesMeldaNiaInternal()
        {
            // Pending means no CODIGOPEDIDOCONSUMER yet and not soft-deleted. The whole set is
            // loaded with ToList before any parsing.
            var listaPedidos = new List<PedidoOnlineViewModel>();

            // consulta apenas o pedido que ainda não foi integrado em um pedido do consumer
            var listaRegistrosPedidos = Db.MELDANIAPEDIDO.AsNoTracking()
                .Where(p => p.CODIGOPEDIDOCONSUMER == null && !p.DATADELETE.HasValue)
                .ToList();

            foreach (var pedidoRegistro in listaRegistrosPedidos)
            {
                // Each row is parsed on its own, so a single bad JSON is skipped instead of
                // failing the whole list.
                var pedidoMeldaNia = DesserializarPedidoMeldaNia(
                    pedidoRegistro.JSON,
                    out var motivoJson,
                    out var excecaoJson);

                if (pedidoMeldaNia == null)
                {
                    // Logging is deduplicated through the static set, but recovery is scheduled
                    // every time the bad row is seen on a refresh. The connection string is null
                    // when DbSettings is null.
                    RegistrarPedidoMeldaNiaInvalido(pedidoRegistro, motivoJson, excecaoJson);
                    MeldaNiaIntegracaoService.AgendarRecuperacaoJsonInvalido(
                        pedidoRegistro,
                        DbSettings?.ConnectionString,
                        Logger);
                    // Skipped rows never reach the screen until their JSON becomes readable.
                    continue;
                }

                listaPedidos.Add(new PedidoOnlineViewModel()
                {
                    CodigoPedido = pedidoRegistro.GUIDPEDIDOMELDANIA,
                    ProviderId = (short)OrderOriginProvider.MeldaNia,
                    ProviderName = OrderOriginProvider.MeldaNia.ToString(),
                    DataHoraPedido = pedidoMeldaNia.DataEfetuado.GetValueOrDefault(pedidoRegistro.DATAINSERT).FromBrasiliaTimeToLocal(),
                    Json = pedidoRegistro.JSON,
                    OrigemPedido = OrigemPedidoOnline.MeldaNia,
                    Status = MeldaNiaIntegracaoService.RetornaDescricaoStatusMeldaNia(pedidoRegistro.STATUS.ToInt32())
                });
            }


            return listaPedidos;
        }

        /// <summary>
        /// Returns the parsed DTO or null, and on null sets motivo to one of three reasons. Blank
        /// or whitespace input gives "JSON nulo ou vazio" with no exception. The literal text null
        /// parses to null and gives "JSON sem conteúdo". Malformed text gives "JSON inválido" with
        /// the JsonException in excecao. Only JsonException is caught, so other exception types
        /// propagate. On success both out values stay null.
        /// </summary>
        internal static MdPedidoDto DesserializarPedidoMeldaNia(
            string json,
            out string motivo,
            out Exception excecao)
        {
            MdPedidoDto pedidoMeldaNia = null;
            // Both out parameters are set before the first return, as the language requires on
            // every path.
            motivo = null;
            excecao = null;

            if (string.IsNullOrWhiteSpace(json))
            {
                motivo = "JSON nulo ou vazio";
                return pedidoMeldaNia;
            }

            try
            {
                pedidoMeldaNia = JsonConvert.DeserializeObject<MdPedidoDto>(json);
                if (pedidoMeldaNia == null)
                {
                    motivo = "JSON sem conteúdo";
                }
            }
            catch (JsonException ex)
            {
                excecao = ex;
                motivo = "JSON inválido";
            }

            return pedidoMeldaNia;
        }

        /// <summary>
        /// Logs an unreadable MeldaNia row at most once per process. The key joins the numeric code
        /// and the GUID, so code 42 with GUID "abc" gives "42|abc".
        /// </summary>
        private void RegistrarPedidoMeldaNiaInvalido(
            MELDANIAPEDIDO registro,
            string motivo,
            Exception excecao)
        {
            var chaveRegistro = registro.CODIGOPEDIDOMELDANIA + "|" + registro.GUIDPEDIDOMELDANIA;
            // TryAdd is atomic, so concurrent refreshes that hit the same row log it only once. A
            // false result means it was already logged.
            if (!_pedidosMeldaNiaInvalidosRegistrados.TryAdd(chaveRegistro, 0))
            {
                return;
            }

            Logger?.WriteError(
                $"Pedido MeldaNia ignorado na fila: {motivo} (CODIGOPEDIDOMELDANIA={registro.CODIGOPEDIDOMELDANIA}, GUIDPEDIDOMELDANIA={registro.GUIDPEDIDOMELDANIA})");
            // The same message goes to CustomObservability, as LogException when a parse exception
            // exists and as LogError for the blank or null-content cases.
            if (excecao != null)
            {
                CustomObservability.LogException(
                    excecao,
                    "Pedido MeldaNia ignorado na fila: {motivo} (CODIGOPEDIDOMELDANIA={codigo}, GUIDPEDIDOMELDANIA={guid})",
                    motivo,
                    registro.CODIGOPEDIDOMELDANIA,
                    registro.GUIDPEDIDOMELDANIA);
            }
            else
            {
                CustomObservability.LogError(
                    "Pedido MeldaNia ignorado na fila: {motivo} (CODIGOPEDIDOMELDANIA={codigo}, GUIDPEDIDOMELDANIA={guid})",
                    motivo,
                    registro.CODIGOPEDIDOMELDANIA,
                    registro.GUIDPEDIDOMELDANIA);
            }
        }

        /// <summary>
        /// Builds the iFood list from three sources: new orders, cancellation requests and pending
        /// disputes. Rows from different sources can share an order and appear more than once.
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesIFoodInternal()
        {
            var listaPedidos = new List<PedidoOnlineViewModel>();

            // The dispute list comes from the hub service, while new orders and cancellations come
            // from the hub data service.
            var deliveryHubSrv = SrvCreator.CriarDeliveryHubService();
            var deliveryHubDbSrv = SrvCreator.CriarDeliveryHubDataService();

            var lstPedidos = deliveryHubDbSrv.ListarPedidosPendentes((short)OrderOriginProvider.IFood);
            if (lstPedidos != null)
            {
                foreach (var ped in lstPedidos)
                {
                    // A pending order already flagged ISINTEGRATED is not shown. It is marked
                    // resolved instead, so this read call also writes to the hub data.
                    if (!ped.ISINTEGRATED)
                    {
                        listaPedidos.Add(new PedidoOnlineViewModel()
                        {
                            CodigoPedido = ped.ID.ToString(),
                            ProviderId = ped.PROVIDERORIGIN,
                            ProviderName = ped.DELIVERYHUBPROVIDER?.NAME,
                            DataHoraPedido = ped.INSERTEDAT,
                            Json = ped.JSON?.PROCESSEDJSON ?? "",
                            JsonOriginal = ped.JSON?.ORIGINALJSON ?? "",
                            OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                            Status = "Novo pedido",
                        });
                    }
                    else
                    {
                        deliveryHubDbSrv.ResolverPedido(ped.ID); //marca o pedido como resolvido
                    }
                }
            }

            // consulta os cancelamentos realizados, mas vão aparecer na tela apenas pedidos integrados
            var lstPedRetorno = deliveryHubDbSrv.ListaOrderIntegration((short)OrderOriginProvider.IFood, StatusOrderIntegration.RetRequestCancel);
            if (lstPedRetorno != null)
            {
                foreach (var pedido in lstPedRetorno)
                {
                    // CodigoPedido is the local order ID when the order is integrated and linked,
                    // otherwise the hub ID. Example: hub ID 17 linked to local order 905 gives
                    // "905", and the same order not integrated gives "17". CancelamentoStatus is
                    // "Integrado" only in the first case, otherwise empty. Json has no
                    // empty-string fallback here and can be null.
                    listaPedidos.Add(new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? pedido.LOCALLINK.LOCALORDERID.ToString() : pedido.ID.ToString(),
                        ProviderId = pedido.PROVIDERORIGIN,
                        DataHoraPedido = pedido.INSERTEDAT,
                        Json = pedido.JSON?.PROCESSEDJSON,
                        JsonOriginal = pedido.JSON?.ORIGINALJSON,
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        ProviderName = pedido.DELIVERYHUBPROVIDER?.NAME,
                        Status = "Cancelado",
                        CancelamentoStatus = !pedido.ISINTEGRATED ? "" : pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? "Integrado" : "",
                    });
                }
            }

            // consulta as disputas, mas vão aparecer na tela apenas pedidos integrados
            var lstPedDisput = deliveryHubSrv.ListarNegociacoesPendentes((short)OrderOriginProvider.IFood);
            if (lstPedDisput != null)
            {
                foreach (var pedido in lstPedDisput)
                {
                    // Disputes are dated by UPDATEDAT, falling back to INSERTEDAT, and carry no
                    // JsonOriginal. Code and CancelamentoStatus follow the same local-or-hub rule
                    // as cancellations.
                    listaPedidos.Add(new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? pedido.LOCALLINK.LOCALORDERID.ToString() : pedido.ID.ToString(),
                        ProviderId = pedido.PROVIDERORIGIN,
                        DataHoraPedido = pedido.UPDATEDAT ?? pedido.INSERTEDAT,
                        Json = pedido.JSON?.PROCESSEDJSON,
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        ProviderName = pedido.DELIVERYHUBPROVIDER?.NAME,
                        Status = "Disputa",
                        CancelamentoStatus = !pedido.ISINTEGRATED ? "" : pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? "Integrado" : "",
                    });
                }
            }

            return listaPedidos;
        }

        /// <summary>
        /// Same steps as the iFood lister for new orders and cancellation requests, but with no
        /// dispute lookup.
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesDidiInternal()
        {
            var listaPedidos = new List<PedidoOnlineViewModel>();

            var deliveryHubDbSrv = SrvCreator.CriarDeliveryHubDataService();

            var lstPedidos = deliveryHubDbSrv.ListarPedidosPendentes((short)OrderOriginProvider.Didi);
            if (lstPedidos != null)
            {
                foreach (var ped in lstPedidos)
                {
                    // Integrated pending orders are marked resolved instead of listed, as in the
                    // iFood lister.
                    if (!ped.ISINTEGRATED)
                    {
                        listaPedidos.Add(new PedidoOnlineViewModel()
                        {
                            CodigoPedido = ped.ID.ToString(),
                            ProviderId = ped.PROVIDERORIGIN,
                            ProviderName = ped.DELIVERYHUBPROVIDER?.NAME,
                            DataHoraPedido = ped.INSERTEDAT,
                            Json = ped.JSON?.PROCESSEDJSON ?? "",
                            JsonOriginal = ped.JSON?.ORIGINALJSON ?? "",
                            OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                            Status = "Novo pedido",
                        });
                    }
                    else
                    {
                        deliveryHubDbSrv.ResolverPedido(ped.ID); //marca o pedido como resolvido
                    }
                }
            }

            // consulta os cancelamentos realizados, mas vão aparecer na tela apenas pedidos integrados
            var lstPedRetorno = deliveryHubDbSrv.ListaOrderIntegration((short)OrderOriginProvider.Didi, StatusOrderIntegration.RetRequestCancel);
            if (lstPedRetorno != null)
            {
                foreach (var pedido in lstPedRetorno)
                {
                    // Cancellation rows use the local order ID when integrated and linked,
                    // otherwise the hub ID. Json may be null here.
                    listaPedidos.Add(new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? pedido.LOCALLINK.LOCALORDERID.ToString() : pedido.ID.ToString(),
                        ProviderId = pedido.PROVIDERORIGIN,
                        DataHoraPedido = pedido.INSERTEDAT,
                        Json = pedido.JSON?.PROCESSEDJSON,
                        JsonOriginal = pedido.JSON?.ORIGINALJSON,
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        ProviderName = pedido.DELIVERYHUBPROVIDER?.NAME,
                        Status = "Cancelado",
                        CancelamentoStatus = !pedido.ISINTEGRATED ? "" : pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? "Integrado" : "",
                    });
                }
            }

            return listaPedidos;
        }

        /// <summary>
        /// Same steps as the Didi lister, using the Keeta provider code.
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesKeetaInternal()
        {
            var listaPedidos = new List<PedidoOnlineViewModel>();
            var deliveryHubDbSrv = SrvCreator.CriarDeliveryHubDataService();

            var lstPedidos = deliveryHubDbSrv.ListarPedidosPendentes((short)OrderOriginProvider.Keeta);
            if (lstPedidos != null)
            {
                foreach (var ped in lstPedidos)
                {
                    if (!ped.ISINTEGRATED)
                    {
                        listaPedidos.Add(new PedidoOnlineViewModel()
                        {
                            CodigoPedido = ped.ID.ToString(),
                            ProviderId = ped.PROVIDERORIGIN,
                            ProviderName = ped.DELIVERYHUBPROVIDER?.NAME,
                            DataHoraPedido = ped.INSERTEDAT,
                            Json = ped.JSON?.PROCESSEDJSON ?? "",
                            JsonOriginal = ped.JSON?.ORIGINALJSON ?? "",
                            OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                            Status = "Novo pedido",
                        });
                    }
                    else
                    {
                        // Already integrated Keeta orders are marked resolved rather than listed.
                        deliveryHubDbSrv.ResolverPedido(ped.ID);
                    }
                }
            }

            var lstPedRetorno = deliveryHubDbSrv.ListaOrderIntegration((short)OrderOriginProvider.Keeta, StatusOrderIntegration.RetRequestCancel);
            if (lstPedRetorno != null)
            {
                foreach (var pedido in lstPedRetorno)
                {
                    // Uses the same local-or-hub code rule and "Integrado" status as the other
                    // cancellation lists.
                    listaPedidos.Add(new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? pedido.LOCALLINK.LOCALORDERID.ToString() : pedido.ID.ToString(),
                        ProviderId = pedido.PROVIDERORIGIN,
                        DataHoraPedido = pedido.INSERTEDAT,
                        Json = pedido.JSON?.PROCESSEDJSON,
                        JsonOriginal = pedido.JSON?.ORIGINALJSON,
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        ProviderName = pedido.DELIVERYHUBPROVIDER?.NAME,
                        Status = "Cancelado",
                        CancelamentoStatus = !pedido.ISINTEGRATED ? "" : pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? "Integrado" : "",
                    });
                }
            }

            return listaPedidos;
        }

        /// <summary>
        /// Same steps as the Didi lister, using the OpenDelivery provider code.
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesOpenDeliveryInternal()
        {
            var listaPedidos = new List<PedidoOnlineViewModel>();

            var deliveryHubDbSrv = SrvCreator.CriarDeliveryHubDataService();

            var lstPedidos = deliveryHubDbSrv.ListarPedidosPendentes((short)OrderOriginProvider.OpenDelivery);
            if (lstPedidos != null)
            {
                foreach (var ped in lstPedidos)
                {
                    // Integrated pending orders are marked resolved instead of listed.
                    if (!ped.ISINTEGRATED)
                    {
                        listaPedidos.Add(new PedidoOnlineViewModel()
                        {
                            CodigoPedido = ped.ID.ToString(),
                            ProviderId = ped.PROVIDERORIGIN,
                            ProviderName = ped.DELIVERYHUBPROVIDER?.NAME,
                            DataHoraPedido = ped.INSERTEDAT,
                            Json = ped.JSON?.PROCESSEDJSON ?? "",
                            JsonOriginal = ped.JSON?.ORIGINALJSON ?? "",
                            OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                            Status = "Novo pedido",
                        });
                    }
                    else
                    {
                        deliveryHubDbSrv.ResolverPedido(ped.ID); //marca o pedido como resolvido
                    }
                }
            }

            // consulta os cancelamentos realizados, mas vão aparecer na tela apenas pedidos integrados
            var lstPedRetorno = deliveryHubDbSrv.ListaOrderIntegration((short)OrderOriginProvider.OpenDelivery, StatusOrderIntegration.RetRequestCancel);
            if (lstPedRetorno != null)
            {
                foreach (var pedido in lstPedRetorno)
                {
                    // Cancellation rows follow the same local-or-hub code rule as the other
                    // providers.
                    listaPedidos.Add(new PedidoOnlineViewModel()
                    {
                        CodigoPedido = pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? pedido.LOCALLINK.LOCALORDERID.ToString() : pedido.ID.ToString(),
                        ProviderId = pedido.PROVIDERORIGIN,
                        DataHoraPedido = pedido.INSERTEDAT,
                        Json = pedido.JSON?.PROCESSEDJSON,
                        JsonOriginal = pedido.JSON?.ORIGINALJSON,
                        OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                        ProviderName = pedido.DELIVERYHUBPROVIDER?.NAME,
                        Status = "Cancelado",
                        CancelamentoStatus = !pedido.ISINTEGRATED ? "" : pedido.ISINTEGRATED && pedido.LOCALLINK?.LOCALORDERID != null ? "Integrado" : "",
                    });
                }
            }

            return listaPedidos;
        }

        /// <summary>
        /// Lists pending orders for the configured custom API provider, using that provider's Id as
        /// the provider code. Only new orders are read, with no cancellation or dispute lookup.
        /// </summary>
        private List<PedidoOnlineViewModel> ListarPedidosPendentesApiInternal()
        {
            var listaPedidos = new List<PedidoOnlineViewModel>();

            var customApiSrv = SrvCreator.CriarApiProvider();
            // When no API provider is configured, an empty list is returned instead of an error.
            if (customApiSrv == null)
                return listaPedidos;

            var deliveryHubSrv = SrvCreator.CriarDeliveryHubService();
            var deliveryHubDbSrv = SrvCreator.CriarDeliveryHubDataService();

            var lstPedidos = deliveryHubDbSrv.ListarPedidosPendentes(customApiSrv.Id);
            if (lstPedidos != null)
            {
                foreach (var ped in lstPedidos)
                {
                    if (!ped.ISINTEGRATED)
                    {
                        // These rows carry no ProviderName or JsonOriginal, unlike the named hub
                        // providers.
                        listaPedidos.Add(new PedidoOnlineViewModel()
                        {
                            CodigoPedido = ped.ID.ToString(),
                            ProviderId = ped.PROVIDERORIGIN,
                            DataHoraPedido = ped.INSERTEDAT,
                            Json = ped.JSON?.PROCESSEDJSON ?? "",
                            OrigemPedido = OrigemPedidoOnline.DeliveryHub,
                            Status = "Novo pedido",
                        });
                    }
                    else
                    {
                        // As with the other hub providers, integrated pending orders are marked
                        // resolved rather than listed.
                        deliveryHubDbSrv.ResolverPedido(ped.ID); //marca o pedido como resolvido
                    }
                }
            }

            return listaPedidos;
        }
    }
}
