/*
 * Connects the local order system to the MeldaNia online-ordering platform. It loads and stores
 * the published menu's settings, decides whether the service is ready (including a monthly
 * free-order limit), brings in new orders by polling or by querying pending orders, stores them as
 * MELDANIAPEDIDO rows, and sends status changes back. Inicializar must run and Settings must be
 * assigned before the polling, counting and queue methods, which need the API client, the auth
 * service and the connection string. Orders whose stored JSON cannot be read can be fetched again
 * by a background task. That task is throttled by a static per-order attempt table and a single
 * in-progress flag, and its recovered rows wait in a static queue that the next polling or
 * queue-check call empties into its result. Other methods turn an order's JSON into DataTable rows
 * for display and map its payments onto local payment forms.
 */
using MeldaNia.Common;
using MeldaNia.Dto;
using MeldaNia.Provider;
using MeldaNia.Provider.Models.Logistics;
using MeldaNia.Provider.Models.Polling;
using MeldaNia.Provider.Models.Sales;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.Observability;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;
using Consumer.Resources.Services;
using Consumer.Services;
using Consumer.Services.Auth;
using Consumer.ServiceAbstractions.Services.Financas;
using System.Threading;
using Consumer.Services.Config;
using Consumer.Services.V20;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Quavodor.Services.PedidoOnline;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// Most state here is shared. The ready flag, the recovery flag, the per-order attempt table
    /// and the recovered-order queue are static, so every instance in the process reads and changes
    /// the same values. MeldaNiaGratisAtingiuLimite, Settings and the two service references belong
    /// to each instance.
    /// </summary>
    public class MeldaNiaIntegracaoService: ServiceContext, IIntegracaoService<MELDANIAPEDIDO>
    {
        // Limite mensal de pedidos do MeldaNia gratuito.
        private const int MD_PEDIDOS_LIBERADOS = 30;

        /// <summary>Tentativas e esperas da recuperação de pedidos com JSON inválido: a primeira imediata; depois 2 min e +5 min.</summary>
        private const int RECUPERACAO_TIMEOUT_SEGUNDOS = 10;
        private const int RECUPERACAO_MAX_TENTATIVAS = 3;
        /// <summary>
        /// Indexed by the number of attempts already made minus one: after attempt 1 the wait is 2
        /// minutes and after attempt 2 it is 5 minutes. After attempt 3 there is no entry, and
        /// RECUPERACAO_MAX_TENTATIVAS stops any further try.
        /// </summary>
        private static readonly int[] RECUPERACAO_ESPERA_APOS_TENTATIVA_MINUTOS = new[] { 2, 5 };

        /// <summary>
        /// InicializarServicoAsync returns this text as ErrorMessage when the free monthly
        /// allowance is used up. That response still reports Success true, with Model false.
        /// </summary>
        public const string MensagemLimiteGratisAtingido = "O limite grátis de integração com o MeldaNia foi atingido e o restaurante será fechado!\r\nAltere a modalidade de pedidos online e refaça a publicação do cardápio para reabrir o restaurante.";

        #region Propriedades

        /// <summary>
        /// Created once in Inicializar from the API settings and then reused. Polling, ZIP lookup
        /// and status changes all go through it, so calling them before Inicializar leaves it null.
        /// </summary>
        private IMeldaNiaClient _meldaNiaClient;

        private IAuthService srvAuth;

        /// <summary>
        /// Indica se o serviço do MD está pronto (cardápio publicado).
        /// </summary>
        private static bool ready = false;

        /// <summary>Evita recuperações em paralelo.</summary>
        private static int _recuperacaoEmAndamento = 0;

        /// <summary>Controle de tentativas de recuperação por pedido.</summary>
        private static readonly ConcurrentDictionary<long, EstadoRecuperacao> _estadosRecuperacao =
            new ConcurrentDictionary<long, EstadoRecuperacao>();

        /// <summary>Registros recuperados pela API, enviados na próxima consulta/polling para o frontend atender.</summary>
        private static readonly ConcurrentQueue<MELDANIAPEDIDO> _pedidosRecuperados =
            new ConcurrentQueue<MELDANIAPEDIDO>();

        /// <summary>
        /// Supplies Conexao, the connection string for every ConsumerContext opened here, and
        /// VersaoConsumer.AtivarMeldaNia, which decides whether the free-order limit applies. It
        /// must be assigned before any method that uses either value runs.
        /// </summary>
        public PedidoOnlineSettings Settings { get; set; }

        #endregion

        /// <summary>
        /// Configura conexão/parâmetros do provedor no ciclo atual.
        /// </summary>
        public void SetPedidoOnlineSettings(PedidoOnlineSettings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Propriedade que retorna se o MeldaNia gratuito atingiu o limite de pedidos ou sem contrato do mês.
        /// </summary>
        public bool MeldaNiaGratisAtingiuLimite { get; private set; }

        public bool Ready
        {
            get { return ready; }
        }

        public string ProviderName
        {
            get { return "MeldaNia"; }
        }

        /// <summary>
        /// Each dependency is built only while it is still null, so repeated calls keep the
        /// existing client and auth service instead of replacing them.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            if (_meldaNiaClient == null)
            {
                var client = MeldaNiaApiConfig.GetApiSettings();
                _meldaNiaClient = MeldaNiaClient.CreateClient(client);
            }

            if (srvAuth == null)
            {
                srvAuth = SrvCreator.CriarAuthService();
            }
        }

        /// <summary>
        /// Called at the start of polling and ZIP lookup so that a missing auth service fails with
        /// a readable message rather than a null dereference later on. The status-change methods do
        /// not call it.
        /// </summary>
        private void ValidateAuthServiceInternal()
        {
            if (srvAuth == null)
            {
                throw new ArgumentNullException("AuthService", "Não foi possível iniciar o serviço de autenticação.");
            }
        }

        /// <summary>
        /// Asks the platform whether a menu exists and, if it does, fetches the menu and writes
        /// seven parameters plus the PagSeguro notice flag to local configuration, so this read
        /// also has a side effect. When no menu exists, the existence response is converted and
        /// returned with a null Model, which callers treat as not published. Exceptions are logged
        /// and wrapped in the response instead of being thrown.
        /// </summary>
        private async Task<SingleResponse<MdCardapioDto>> CarregarConfiguracaoInternalAsync(short? subProviderId = null)
        {
            try
            {
                //recupera configurações do cardápio MD
                var result = await ApiHelper.ApiMd.CardapioExiste();
                if (result?.Model == true)
                {
                    var response = await ApiHelper.ApiMd.ObterCardapioNovo();
                    if (response?.Model != null)
                    {
                        var cardapio = response.Model;

                        var srvConfig = SrvCreator.CriarConfiguracaoService();
                        srvConfig.Salvar(ParametrosEnum.EnderecoMeldania, cardapio.Url);
                        // DataUltimaPublicacao.Value requires the menu to carry a publication
                        // date. A null date throws at this point and ends in the catch below,
                        // after the address parameter has already been saved.
                        srvConfig.Salvar(ParametrosEnum.MdUltimaPublicacao, cardapio.DataUltimaPublicacao.Value.ToString());
                        srvConfig.Salvar(ParametrosEnum.OneSignalAppId, cardapio.OneSignalAppId.ToStringOrEmptyString());
                        srvConfig.Salvar(ParametrosEnum.OneSignalRestApiKey, cardapio.OneSignalRestApiKey.ToStringOrEmptyString());
                        srvConfig.Salvar(ParametrosEnum.MdCodigoCardapio, cardapio.Codigo.ToString());
                        srvConfig.Salvar(ParametrosEnum.MdHabilitarChat, cardapio.HabilitarChat.ToString());
                        srvConfig.Salvar(ParametrosEnum.MeldaniaVersao, cardapio.MeldaniaVersao?.ToString());

                        VerificarComunicadoPagSeguro(cardapio, srvConfig);

                        return new SingleResponse<MdCardapioDto>(cardapio);
                    }

                    if (!response.Success && response?.Message != null)
                    {
                        Logger?.WriteError($"ApiHelper.ApiMd.ObterCardapioNovo: {response?.Message}");
                    }
                    
                    return response;
                }
                else
                {
                    if (!result.Success && result?.Message != null)
                    {
                        Logger?.WriteError($"ApiHelper.ApiMd.CardapioExiste: {result?.Message}");
                    }

                    return result.ToSingleResponse<MdCardapioDto>();
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<MdCardapioDto>(ex);
            }
        }

        /// <summary>
        /// A narrower form of the load above. It fetches the current menu and saves only
        /// MeldaniaVersao, without calling CardapioExiste first and without touching the other
        /// parameters.
        /// </summary>
        public async Task<SingleResponse<MdCardapioDto>> SalvarMeldaniaVersao()
        {
            try
            {
                //recupera configurações do cardápio MD
                var response = await ApiHelper.ApiMd.ObterCardapioNovo();
                if (response?.Model != null)
                {
                    var cardapio = response.Model;

                    var srvConfig = SrvCreator.CriarConfiguracaoService();
                    srvConfig.Salvar(ParametrosEnum.MeldaniaVersao, cardapio.MeldaniaVersao?.ToString());

                    return new SingleResponse<MdCardapioDto>(cardapio);
                }

                if (!response.Success && response?.Message != null)
                {
                    Logger?.WriteError($"ApiHelper.ApiMd.ObterCardapioNovo: {response?.Message}");
                }

                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<MdCardapioDto>(ex);
            }
        }

        //verifica se existe cardápio vigente no meldania
        public async Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null)
        {
            try
            {
                var response = await CarregarConfiguracaoInternalAsync();

                // Returns true only when the load succeeded, returned a menu, and that menu has no
                // DataDelete; a deleted menu, a missing menu or any failure all give false.
                // Whenever a menu was found, its parameters have already been saved as a side
                // effect of the load.
                if (response.Model != null && response.Success && response.Model.DataDelete == null)
                    return new SingleResponse<bool>(true);
                else
                    return new SingleResponse<bool>(false);
            }
            catch (Exception ex)
            {
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Decides whether the service is ready and stores the answer in the static ready flag.
        /// Without a contract (AtivarMeldaNia false), the free allowance is checked first, and if
        /// it is used up the method returns at once with Model false. Otherwise it loads the menu,
        /// and ready becomes true only for a published menu that has not been deleted.
        /// </summary>
        public async Task<SingleResponse<bool>> InicializarServicoAsync()
        {
            SingleResponse<bool> result = new SingleResponse<bool>() { Success = false };
            StringBuilder sbErros = new StringBuilder("");

            if (!Settings.VersaoConsumer.AtivarMeldaNia)
            {
                if (!await MeldaNiaGratisLiberado())
                {
                    // Plano gratuito esgotado: o serviço não fica pronto.
                    MeldaNiaGratisAtingiuLimite = true;
                    result.ErrorMessage = MensagemLimiteGratisAtingido;
                    result.Success = true;
                    result.Model = false;
                    ready = result.Model;
                    return result;
                }
            }

            bool meldaNiaPublicado = false; //indica se há cardápio publicado no MeldaNia
            try
            {
                var r = await CarregarConfiguracaoInternalAsync();

                if (r.Model != null && r.Success)
                {
                    if (r.Model.DataDelete == null)
                        meldaNiaPublicado = true;
                }
                else
                {
                    // Only a failed load adds text to the error list. A successful load of a
                    // deleted menu gives Model false with no error text.
                    if (!String.IsNullOrEmpty(r.ErrorMessage))
                        sbErros.AppendLine(r.ErrorMessage);
                }

                result.Exception = r.Exception;
            }
            catch (Exception ex)
            {
                sbErros.AppendLine(ex.Message);
            }            

            // Both exits of this method report Success true. A failed load shows only as Model
            // false, with the collected errors in Message and any captured Exception, so callers
            // must check Model, not Success, to know whether to start polling.
            result.Success = true;
            result.Model = meldaNiaPublicado;

            if (sbErros.ToString().Trim().Length > 0)
            {
                result.Message = sbErros.ToString();
            }

            ready = result.Model;
            return result;
        }

        /// <summary>
        /// Conta os pedidos MeldaNia atendidos no mês corrente.
        /// </summary>
        private async Task<int> ContarPedidosMeldaNiaAsync()
        {
            // The month boundaries come from the server clock, falling back to the local clock
            // when the server returns null. For a 30-day month the window runs from day 1 at 00:00
            // to day 30 at 23:59:59.999, inclusive at both ends.
            var datetime = await ApiHelper.ApiManager.GetCurrentDateTimeFromServerAsync() ?? DateTime.Now;
            var dataIni = new DateTime(datetime.Year, datetime.Month, 1, 0, 0, 0);
            var dataFim = new DateTime(datetime.Year, datetime.Month, DateTime.DaysInMonth(datetime.Year, datetime.Month), 23, 59, 59, 999);

            int countPedidos = 0;

            using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
            {
                // Only rows already linked to a local order (CODIGOPEDIDOCONSUMER set) and not
                // deleted are counted. Orders that were received but never accepted, or that were
                // refused and deleted, do not use up the allowance.
                countPedidos = db.MELDANIAPEDIDO.Count(c =>
                    c.CODIGOPEDIDOCONSUMER != null &&
                    c.DATADELETE == null &&
                    c.DATAINSERT >= dataIni &&
                    c.DATAINSERT <= dataFim);
            }

            return countPedidos;
        }

        /// <summary>
        /// Prefers the menu item's GUID, trimmed and lower-cased before it is compared with
        /// CODIGOGUID. When the GUID is blank, or matches no live row, the method falls back to the
        /// numeric CodigoProdutoDetalhe; an alert is logged only in the second case. Deleted rows
        /// are excluded on both paths, and null is returned when neither lookup matches.
        /// </summary>
        internal PRODUTODETALHE LocalizarProdutoDetalheMeldaNia(
            CALVONO.Consumer.Data.Context.ConsumerContext db,
            MdPedidoItemDto item)
        {
            var guid = item.CodigoGuidCardapioItem?.Trim().ToLowerInvariant();
            if (!string.IsNullOrEmpty(guid))
            {
                var produtoPorGuid = db.PRODUTODETALHE.FirstOrDefault(p =>
                    p.CODIGOGUID == guid &&
                    p.DATADELETE == null);

                if (produtoPorGuid != null)
                {
                    return produtoPorGuid;
                }

                Logger?.WriteAlert(
                    $"MeldaNia: GUID '{guid}' não localizado em PRODUTODETALHE; " +
                    $"fallback para CodigoProdutoDetalhe {item.CodigoProdutoDetalhe}.");
            }

            return db.PRODUTODETALHE.FirstOrDefault(p =>
                p.CODIGO == item.CodigoProdutoDetalhe &&
                p.DATADELETE == null);
        }

        /// <summary>
        /// Analisa a regra de funcionamento grátis do Polling no MD de acordo com a quantidade de pedidos obtidos mensalmente
        /// </summary>
        private async Task<bool> MeldaNiaGratisLiberado()
        {
            if (Settings.VersaoConsumer.AtivarMeldaNia)
                return true;

            int countPedidos = await ContarPedidosMeldaNiaAsync();

            // The bound is inclusive: with 30 counted orders the plan is still free, and with 31
            // it is not.
            return countPedidos <= MD_PEDIDOS_LIBERADOS;
        }

        /// <summary>
        /// Unlike MeldaNiaGratisLiberado, this always counts and does not skip when MeldaNia is
        /// already enabled by contract.
        /// </summary>
        public async Task<bool> VerificarPedidosLiberadosGratuitoAsync()
        {
            // Uses the same month window and the same inclusive limit as MeldaNiaGratisLiberado,
            // so both give the same answer for any given count.
            int countPedidos = await ContarPedidosMeldaNiaAsync();

            return countPedidos <= MD_PEDIDOS_LIBERADOS;
        }

        /// <summary>
        /// Verifica se é necessário comunicar sobre o uso do PagSeguro no MeldaNia
        /// </summary>
        /// <param name="cardapio"></param>
        /// <param name="srvConfig"></param>
        private void VerificarComunicadoPagSeguro(MdCardapioDto cardapio, ConfiguracaoService srvConfig)
        {
            // The notice flag is saved as the text true only when internet payment is enabled, the
            // online payment means is PaymentHub, and PaymentHubVersion is 1. Every other
            // combination, including a null HabilitarPagamentoInternet, saves false. A failure
            // while saving is logged and swallowed, so it cannot abort the menu load that calls
            // this method.
            try
            {
                if (cardapio.HabilitarPagamentoInternet == true)
                {
                    if (cardapio.MeioPagamentoOnline == MeioPagamentoOnline.PaymentHub)
                    {
                        if (cardapio.PaymentHubVersion == 1)
                        {
                            srvConfig.Salvar(ParametrosEnum.MdExibirComunicadoPagSeguro, "true");
                            return;
                        }
                    }

                }

                srvConfig.Salvar(ParametrosEnum.MdExibirComunicadoPagSeguro, "false");
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }
        }

        #region Polling

        /// <summary>
        /// Gets an access token and asks the platform for a polling package. It then loads each
        /// announced order in full through ApiHelper, inserts the new ones, saves, and only after
        /// that acknowledges the package. Any failure from the token step through the
        /// acknowledgement lands in the catch, giving Success false and leaving the package
        /// unacknowledged for the platform to deliver again. When UseNewApiCurrent is off, nothing
        /// is requested and the response is returned as constructed.
        /// </summary>
        public async Task<ListResponse<MELDANIAPEDIDO>> MeldaNiaPollingAsync()
        {
            ListResponse<MELDANIAPEDIDO> retorno = new ListResponse<MELDANIAPEDIDO>();
            List<MELDANIAPEDIDO> pedidosAdicionados = new List<MELDANIAPEDIDO>();

            try
            {
                ValidateAuthServiceInternal();

                var configMdResource = Consumer.Services.V20.ConfiguracaoFlyweight.GetMeldaNiaConfig();

                if (configMdResource.UseNewApiCurrent)
                {
                    // A fresh token is requested on every cycle. An unsuccessful token response or
                    // an empty token ends the cycle before anything is sent to the platform.
                    var responseToken = await srvAuth.GetRefreshedAccessTokenAsync();
                    responseToken.ThrowWhenFalse();
                    var accesstoken = responseToken.Model;

                    if (string.IsNullOrEmpty(accesstoken))
                        throw new UnauthorizedAccessException();

                    var requestPolling = new SendPollingMerchantRequest(accesstoken);
                    var sendPollingMerchantResponse = await _meldaNiaClient.Polling.PollingAsync(requestPolling);
                    srvAuth.ValidateResponse(sendPollingMerchantResponse);

                    if (sendPollingMerchantResponse.HasError())
                    {
                        throw new System.ApplicationException(sendPollingMerchantResponse.ErrorMessage);
                    }

                    if (sendPollingMerchantResponse.Orders != null && sendPollingMerchantResponse.Orders.Any())
                    {
                        using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
                        {
                            foreach (var order in sendPollingMerchantResponse.Orders)
                            {
                                // Consulta o pedido completo na API do MD
                                var pedidoDto = await ApiHelper.ApiMd.ObterPedidoEspecifico(Guid.Parse(order.Id));

                                // Pacote não confirmado = MD reentrega na próxima sondagem
                                if (pedidoDto == null)
                                {
                                    throw new System.ApplicationException(
                                        $"A API do MeldaNia não retornou o pedido {order.Id}; o pacote não será confirmado e será tentado de novo no próximo ciclo.");
                                }

                                if (pedidoDto.MdItensDto != null)
                                {
                                    // Sorting on CodigoPai ?? Codigo places each child next to its
                                    // parent: a parent with Codigo 10 and a child with CodigoPai
                                    // 10 share the key 10. OrderBy is stable, so items inside a
                                    // group keep the order the API gave them.
                                    pedidoDto.MdItensDto = pedidoDto.MdItensDto
                                        .OrderBy(o => o.CodigoPai ?? o.Codigo)
                                        .ToList();
                                }

                                // Orders already stored are skipped and are not returned, so a
                                // redelivered package adds nothing. The match is on the platform's
                                // order code, not on its GUID.
                                var meldaNiaPedido = db.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == pedidoDto.Codigo);
                                if (meldaNiaPedido == null)
                                {
                                    // Stores the platform's own DataInsert, which
                                    // ContarPedidosMeldaNiaAsync later filters on. It also stores
                                    // the whole DTO, with its sorted items, as indented JSON after
                                    // the helper's quote replacement.
                                    meldaNiaPedido = new MELDANIAPEDIDO
                                    {
                                        DATAINSERT = pedidoDto.DataInsert,
                                        GUIDPEDIDOMELDANIA = pedidoDto.CodigoGuid.ToString(),
                                        CODIGOPEDIDOMELDANIA = pedidoDto.Codigo,
                                        STATUS = pedidoDto.CodigoStatus.ToString(),
                                        OBSERVACOES = pedidoDto.Observacao,
                                        JSON = Helper.ReplaceUnicodeQuotationsInJson(JsonConvert.SerializeObject(pedidoDto, Formatting.Indented)),
                                    };

                                    db.MELDANIAPEDIDO.Add(meldaNiaPedido);
                                    pedidosAdicionados.Add(meldaNiaPedido);
                                }
                            }

                            // This save happens before the ack. If saving fails no ack is sent and
                            // the platform delivers the same package again; if the ack fails after
                            // saving, the rows are kept, go back in the failed response's Model, and
                            // the re-delivery is filtered by the duplicate check.
                            db.SaveChanges();
                            retorno.Model = pedidosAdicionados;
                        }

                        // A package without a PollingPackageId is not acknowledged.
                        if (!string.IsNullOrEmpty(sendPollingMerchantResponse.PollingPackageId))
                        {
                            var request = new SendPollingAckMerchantRequest(accesstoken) { PollingPackageId = sendPollingMerchantResponse.PollingPackageId };
                            var response = await _meldaNiaClient.Polling.PollingAckAsync(request);
                            srvAuth.ValidateResponse(response);

                            if (response.HasError())
                            {
                                throw new System.ApplicationException(response.ErrorMessage);
                            }
                        }
                    }

                    // Inclui pedidos recuperados pela API após JSON inválido
                    pedidosAdicionados.AddRange(ObterPedidosRecuperados());

                    retorno.Success = true;
                    retorno.Model = pedidosAdicionados;
                    // The count in the message includes recovered orders as well as newly inserted
                    // ones.
                    retorno.Message = string.Format(PedidoOnlineRes.XPedidosAdicionados, pedidosAdicionados.Count);
                }
            }
            catch (Exception ex)
            {
                retorno.Success = false;
                retorno.ErrorMessage = ex.RetornaExcecaoDetalhadaComInner();
            }
            finally
            {
                var status = retorno.Success ? "OK" : "ERRO";
                Logger?.WriteInfo($"{status}: {retorno.Message}");
            }

            return retorno;
        }

        #endregion Polling

        /// <summary>
        /// Any status other than HTTP 200 is reported with the fixed text that the ZIP code was not
        /// found, whatever the real cause. Exceptions, including a missing token, return their own
        /// message instead.
        /// </summary>
        public async Task<SingleResponse<GetAddressByZipCodeResponse>> GetZipCodeAsync(string zipCode)
        {
            SingleResponse<GetAddressByZipCodeResponse> response = new SingleResponse<GetAddressByZipCodeResponse>();
            try
            {
                ValidateAuthServiceInternal();

                var responseToken = await srvAuth.GetRefreshedAccessTokenAsync();
                responseToken.ThrowWhenFalse();
                var accesstoken = responseToken.Model;

                if (string.IsNullOrEmpty(accesstoken))
                    throw new UnauthorizedAccessException();

                GetAddressByZipCodeRequest getAddressRequest = new GetAddressByZipCodeRequest(
                    zipCode,
                    accesstoken
                    );

                var resultGetAddress = await _meldaNiaClient.Logistics.GetZipCodeAsync(getAddressRequest);

                if (resultGetAddress.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    response.Success = true;
                    response.Model = resultGetAddress;
                }
                else
                {
                    response.Success = false;
                    response.ErrorMessage = "CEP não encontrado.";
                }

                return response;
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }

        #region Processar pedido(s) MeldaNia

        /// <summary>Remove e retorna os pedidos recuperados pela API do MeldaNia.</summary>
        private static List<MELDANIAPEDIDO> ObterPedidosRecuperados()
        {
            var lista = new List<MELDANIAPEDIDO>();

            // TryDequeue takes the shared queue apart item by item. Two concurrent callers each
            // receive a separate share, and no record is returned twice.
            while (_pedidosRecuperados.TryDequeue(out var registro))
            {
                lista.Add(registro);
            }

            return lista;
        }

        /// <summary>Executa recuperação em background respeitando tentativas/esperas.</summary>
        internal static void AgendarRecuperacaoJsonInvalido(MELDANIAPEDIDO registro, string connectionString, ILogger logger)
        {
            // A missing record, connection string or ApiHelper.ApiMd makes the method return
            // silently, before any attempt state is created, so a later call with valid inputs
            // still gets all three tries.
            if (registro == null || string.IsNullOrEmpty(connectionString) || ApiHelper.ApiMd == null)
            {
                return;
            }

            // State is keyed by CODIGOPEDIDOMELDANIA and held in a static dictionary, so attempts
            // are shared by every instance and last for the life of the process. A successful
            // attempt removes the entry; an order that fails three times keeps its entry and is
            // never retried again.
            var estado = _estadosRecuperacao.GetOrAdd(registro.CODIGOPEDIDOMELDANIA, _ => new EstadoRecuperacao());

            // This first check lets a call that is still inside its wait period, or out of
            // attempts, return without touching the global flag.
            if (!TentativaDeRecuperacaoPermitida(estado.Tentativas, estado.ProximaTentativa, DateTime.Now))
            {
                return;
            }

            // Only one recovery runs at a time across all orders. A call that finds another
            // recovery in progress returns without counting an attempt, and the order is
            // considered again the next time this method is called for it.
            if (Interlocked.CompareExchange(ref _recuperacaoEmAndamento, 1, 0) != 0)
            {
                return;
            }

            // Confirma dentro do lock (evita corrida entre ciclos do polling)
            if (!TentativaDeRecuperacaoPermitida(estado.Tentativas, estado.ProximaTentativa, DateTime.Now))
            {
                // The flag must be released on this path because no task will run to clear it;
                // without this, every later recovery would be refused.
                Interlocked.Exchange(ref _recuperacaoEmAndamento, 0);
                return;
            }

            estado.Tentativas++;
            // The attempt is counted and the next allowed time is set before the task starts, so a
            // task that fails still uses up a try. For example, attempt 1 at time T sets the next
            // time to T plus 2 minutes; attempt 2 at T plus 3 minutes sets T plus 8 minutes; after
            // attempt 3 no further try is allowed.
            estado.ProximaTentativa = CalcularProximaTentativaDeRecuperacao(estado.Tentativas, DateTime.Now);

            var codigo = registro.CODIGOPEDIDOMELDANIA;
            var guidPedido = registro.GUIDPEDIDOMELDANIA;
            var tentativa = estado.Tentativas;

            // Code, GUID and attempt number are copied into locals so the background task does not
            // depend on the entity. The task's finally block is the only place the in-progress
            // flag goes back to 0 once execution reaches this point.
            _ = Task.Run(() => RecuperarPedidoJsonInvalidoAsync(codigo, guidPedido, connectionString, tentativa, logger));
        }

        /// <summary>Até 3 tentativas, respeitando a espera agendada (2 min e depois 5 min).</summary>
        internal static bool TentativaDeRecuperacaoPermitida(int tentativasRealizadas, DateTime proximaTentativa, DateTime agora)
        {
            // Because a new state starts with MinValue as the next allowed time, its first check
            // passes immediately. A state with 3 attempts never passes, whatever the time.
            return tentativasRealizadas < RECUPERACAO_MAX_TENTATIVAS && agora >= proximaTentativa;
        }

        internal static DateTime CalcularProximaTentativaDeRecuperacao(int tentativasRealizadas, DateTime agora)
        {
            var proxima = agora;

            // após a 1ª tentativa → 2 min; após a 2ª → 5 min
            if (tentativasRealizadas >= 1 && tentativasRealizadas <= RECUPERACAO_ESPERA_APOS_TENTATIVA_MINUTOS.Length)
            {
                proxima = agora.AddMinutes(RECUPERACAO_ESPERA_APOS_TENTATIVA_MINUTOS[tentativasRealizadas - 1]);
            }

            return proxima;
        }

        /// <summary>
        /// Consulta o pedido na API do MeldaNia quando o JSON gravado é inválido, atualiza o registro e encaminha para processamento na interface.
        /// </summary>
        private static async Task RecuperarPedidoJsonInvalidoAsync(
            long codigo,
            string guidPedido,
            string connectionString,
            int tentativa,
            ILogger logger)
        {
            try
            {
                if (!Guid.TryParse(guidPedido, out var guid))
                    throw new InvalidOperationException("GUID do pedido MeldaNia inválido.");

                // The request is started before the timer so both run together. WhenAny returns
                // whichever finishes first, which caps the wait at 10 seconds but does not cancel
                // the request.
                var consulta = ApiHelper.ApiMd.ObterPedidoEspecifico(guid);
                var timeout = Task.Delay(TimeSpan.FromSeconds(RECUPERACAO_TIMEOUT_SEGUNDOS));
                var concluiu = await Task.WhenAny(consulta, timeout);

                if (concluiu != consulta)
                {
                    // The abandoned request keeps running. If it later faults, this continuation
                    // reads its exception, so the failure is observed instead of being left
                    // unobserved on the task.
                    consulta.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    throw new TimeoutException($"A API do MeldaNia não respondeu em {RECUPERACAO_TIMEOUT_SEGUNDOS}s.");
                }

                var pedidoDto = await consulta;

                if (pedidoDto == null)
                    throw new InvalidOperationException("A API do MeldaNia não retornou o pedido.");

                if (pedidoDto.MdItensDto != null)
                {
                    pedidoDto.MdItensDto = pedidoDto.MdItensDto
                        .OrderBy(o => o.CodigoPai ?? o.Codigo)
                        .ToList();
                }

                var recuperado = false;

                using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(connectionString))
                {
                    var registro = db.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == codigo);

                    // The stored row is overwritten only while it is still unlinked and not
                    // deleted. If it was accepted or refused in the meantime, the fetched data is
                    // dropped and nothing is queued.
                    if (registro != null && registro.CODIGOPEDIDOCONSUMER == null && registro.DATADELETE == null)
                    {
                        registro.JSON = Helper.ReplaceUnicodeQuotationsInJson(
                            JsonConvert.SerializeObject(pedidoDto, Formatting.Indented));
                        registro.STATUS = pedidoDto.CodigoStatus.ToString();
                        registro.DATAUPDATE = DateTime.Now;

                        if (string.IsNullOrEmpty(registro.OBSERVACOES))
                            registro.OBSERVACOES = pedidoDto.Observacao;

                        db.SaveChanges();
                        // The row is queued only after SaveChanges succeeds, so the caller that
                        // empties the queue gets a row whose new JSON is already stored.
                        _pedidosRecuperados.Enqueue(registro);
                        recuperado = true;
                    }
                }

                // The attempt state is removed after any successful fetch, even when the row was
                // no longer eligible for update. A later bad JSON for the same code therefore
                // starts again from zero attempts.
                _estadosRecuperacao.TryRemove(codigo, out _);

                if (recuperado)
                {
                    logger?.WriteInfo(
                        $"Pedido MeldaNia recuperado pela API (CODIGOPEDIDOMELDANIA={codigo}, GUIDPEDIDOMELDANIA={guidPedido}, tentativa {tentativa}).");
                }
            }
            catch (Exception ex)
            {
                // On failure the attempt state is kept, so the scheduled wait applies to the next
                // try. The last-attempt value is only reported to observability; the attempt limit
                // itself is enforced when a recovery is scheduled.
                var ultimaTentativa = tentativa >= RECUPERACAO_MAX_TENTATIVAS;

                logger?.WriteException(ex);
                CustomObservability.LogException(
                    ex,
                    "Falha ao recuperar pedido MeldaNia com JSON inválido pela API (CODIGOPEDIDOMELDANIA={codigo}, GUIDPEDIDOMELDANIA={guid}, tentativa {tentativa}, ultima {ultima})",
                    codigo,
                    guidPedido,
                    tentativa,
                    ultimaTentativa);
            }
            finally
            {
                Interlocked.Exchange(ref _recuperacaoEmAndamento, 0);
            }
        }

        /// <summary>
        /// An alternative to polling. It asks ApiHelper for every order in pending status, inserts
        /// the ones not yet stored, and then appends recovered orders from the queue. An
        /// unsuccessful API response is converted and returned before any database work. Unlike the
        /// polling path, nothing is acknowledged, items are stored in the order the API gave them,
        /// and DATAINSERT is the local clock at the moment of insertion.
        /// </summary>
        public async Task<ListResponse<MELDANIAPEDIDO>> ChecarEProcessarFilaPedidosAsync()
        {
            List<MELDANIAPEDIDO> pedidosAdicionados = new List<MELDANIAPEDIDO>();

            try
            {
                ListResponse<MdPedidoDto> resultPedidoNovo = await ApiHelper.ApiMd.ObterPedidosPorStatusMd(MdPedidoStatusEnum.Pendente);

                if (!resultPedidoNovo.Success)
                {
                    return resultPedidoNovo.ToListResponse<MELDANIAPEDIDO>();
                }

                using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
                {
                    foreach (MdPedidoDto pedidoOnline in resultPedidoNovo.Model)
                    {
                        var meldaNiaPedido = db.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == pedidoOnline.Codigo);
                        if (meldaNiaPedido == null)
                        {
                            meldaNiaPedido = new MELDANIAPEDIDO
                            {
                                CODIGOPEDIDOCONSUMER = null,
                                DATAINSERT = DateTime.Now,
                                GUIDPEDIDOMELDANIA = pedidoOnline.CodigoGuid.ToString(),
                                CODIGOPEDIDOMELDANIA = pedidoOnline.Codigo,
                                STATUS = pedidoOnline.CodigoStatus.ToString(),
                                OBSERVACOES = pedidoOnline.Observacao,
                                JSON = Helper.ReplaceUnicodeQuotationsInJson(JsonConvert.SerializeObject(pedidoOnline, Formatting.Indented)),
                            };

                            db.MELDANIAPEDIDO.Add(meldaNiaPedido);
                            pedidosAdicionados.Add(meldaNiaPedido);
                        }
                    }

                    db.SaveChanges();
                }

                // Pedidos recuperados pela API (JSON inválido) ainda pendentes
                pedidosAdicionados.AddRange(ObterPedidosRecuperados());

                return new ListResponse<MELDANIAPEDIDO>(true, string.Format(PedidoOnlineRes.XPedidosAdicionados, pedidosAdicionados.Count))
                {
                    Model = pedidosAdicionados
                };
            }
            catch (TaskCanceledException tcEx)
            {
                // A cancelled request gets a fixed message, and any other exception is wrapped in
                // the response. A failure that occurs before the queue is emptied leaves the
                // recovered orders in the queue for the next call.
                Logger?.WriteException(tcEx);
                return new ListResponse<MELDANIAPEDIDO>(false, "Operação de processamento da fila de pedidos cancelada.");
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<MELDANIAPEDIDO>(ex);
            }
        }

        /// <summary>
        /// Retorna a linha de detalhamento de itens do pedido do MeldaNia
        /// </summary>
        /// <param name="jsonMd"></param>
        /// <returns></returns>
        public DataTable ObterItensPedidoMeldaNia(string jsonMd)
        {
            // Builds a display table with the columns name, quantity, price and tipo, holding one
            // row per top-level item plus the summary rows. Any exception is logged and the table
            // built so far is returned: invalid JSON gives a table with no columns, and a null
            // item list gives the columns with no rows.
            var dtItens = new DataTable();

            try
            {
                var pedido = JsonConvert.DeserializeObject<MdPedidoDto>(jsonMd);                

                dtItens.Columns.Add("name", typeof(string));
                dtItens.Columns.Add("quantity", typeof(decimal));
                dtItens.Columns.Add("price", typeof(decimal));
                dtItens.Columns.Add("tipo", typeof(string));

                foreach (var item in pedido.MdItensDto)
                {
                    string descricaoItem = "";
                    // Each item's price is the sum of its own line and the lines of its children
                    // and grandchildren, with each product passed through FormatacaoHelper.Truncar
                    // to two places before it is added. The quantity column is left null; the
                    // quantity is written into the bold name text instead.
                    decimal valorItem = FormatacaoHelper.Truncar(item.Quantidade * item.ValorUnitario, 2);
                    // The G29 format drops trailing zeros, so a quantity of 2.000 prints as 2, and
                    // a zero quantity prints nothing.
                    string qtdItem = item.Quantidade == 0 ? "" : item.Quantidade.ToString("G29");

                    descricaoItem = "<b>" + qtdItem + " " + item.NomeProduto + "</b>";

                    if (item.Observacoes != null)
                    {
                        descricaoItem += $"{Environment.NewLine}<color='Gray'>Obs.: {item.Observacoes}</color>";
                    }

                    if (item.MdItensFilhosDto != null)
                    {
                        foreach (var subItem in item.MdItensFilhosDto.ToList())
                        {
                            valorItem += FormatacaoHelper.Truncar(subItem.Quantidade * subItem.ValorUnitario, 2);

                            qtdItem = subItem.Quantidade == 0 ? "" : subItem.Quantidade.ToString("G29");

                            // For product type 5, the child quantity is shown as a fraction. The
                            // comparisons use comma-decimal text, which ToString produces only
                            // under a culture with a comma separator, and 1/3 appears only for a
                            // quantity of exactly 0.3333.
                            if (item.CodigoTipoProduto == 5)
                            {
                                if (qtdItem == "0,5") qtdItem = "1/2";
                                if (qtdItem == "0,3333") qtdItem = "1/3";
                                if (qtdItem == "0,25") qtdItem = "1/4";
                            }

                            descricaoItem += $"{Environment.NewLine}{qtdItem} {subItem.NomeProduto}";

                            if (subItem.MdItensFilhosDto != null)
                            {
                                foreach (var x in subItem.MdItensFilhosDto.ToList())
                                {
                                    valorItem += FormatacaoHelper.Truncar(x.Quantidade * x.ValorUnitario, 2);
                                    // Grandchildren add to the price but are listed by name only,
                                    // indented and prefixed with a plus sign, without a quantity.
                                    descricaoItem += $"{Environment.NewLine}     +{x.NomeProduto} ";
                                }
                            }
                        }
                    }

                    dtItens.Rows.Add(descricaoItem, null, valorItem, "P");
                }

                var valorTotal = pedido.ValorTotal;

                // Subtotal and total rows are tagged T, while the delivery fee and the discounts
                // are tagged P. Discounts are negated so they show as negative amounts, and each
                // discount row appears only when its value is present. The total row shows the
                // order's ValorTotal, not a sum of the rows above it.
                dtItens.Rows.Add("\t\t" + PedidoOnlineRes.ItensSubTotal, null, pedido.ValorItens, "T");
                dtItens.Rows.Add("\t\t" + PedidoOnlineRes.ItensTaxaEntrega, null, pedido.ValorEntrega, "P");
                if (pedido.ValorCupom != null) dtItens.Rows.Add("\t\t" + PedidoOnlineRes.ItensCupomDesconto, null, -pedido.ValorCupom, "P");
                if (pedido.ValorCashback != null) dtItens.Rows.Add("\t\tDESCONTO DE CASHBACK", null, -pedido.ValorCashback, "P");
                if (pedido.ValorDescontoEntrega != null) dtItens.Rows.Add("\t\tDESCONTO DE ENTREGA", null, -pedido.ValorDescontoEntrega, "P");

                dtItens.Rows.Add("\t\t" + PedidoOnlineRes.ItensTotal, null, valorTotal, "T");

                if (!string.IsNullOrWhiteSpace(pedido.Observacao))
                {
                    // The order-level note gets tipo O and no numbers.
                    dtItens.Rows.Add($"{Environment.NewLine}<b>Observação do Pedido:</b>{Environment.NewLine}" + pedido.Observacao, null, null, "O");
                }
            }
            catch (Exception eX)
            {
                Logger?.WriteException(eX);
            }

            return dtItens;
        }

        /// <summary>
        /// Retorna a linha de detalhamento de itens do pedido do MeldaNia, recebendo o JSON já convertido em uma classe
        /// </summary>
        /// <returns></returns>
        public DataTable ObterItensPedidoMeldaNia(MdPedidoDto pedidoFromJson)
        {
            // Uses the same columns as the JSON overload but an itemised layout: every item and
            // sub-item gets its own row with its quantity and unit price, and no summary rows are
            // added. For top-level items a zero quantity or price becomes null, while sub-items
            // keep their raw values.
            var dtItens = new DataTable();

            try
            {
                dtItens.Columns.Add("name", typeof(string));
                dtItens.Columns.Add("quantity", typeof(decimal));
                dtItens.Columns.Add("price", typeof(decimal));
                dtItens.Columns.Add("tipo", typeof(string));

                foreach (var itemPedido in pedidoFromJson.MdItensDto)
                {
                    decimal? valorItem = null;
                    if(itemPedido.ValorUnitario != 0) valorItem = itemPedido.ValorUnitario;

                    decimal? qtdItem = null;
                    if(itemPedido.Quantidade != 0) qtdItem = itemPedido.Quantidade;

                    dtItens.Rows.Add(itemPedido.NomeProduto, qtdItem, valorItem, "P");

                    if (itemPedido.Observacoes != null)
                    {
                        // An item's note follows the item as a tipo S1 row, the same tipo that
                        // first-level sub-items get.
                        dtItens.Rows.Add($"\t* {itemPedido.Observacoes}", null, null, "S1");
                    }

                    if (itemPedido.MdItensFilhosDto != null)
                    {
                        IterarSubItensMeldania(dtItens, itemPedido.MdItensFilhosDto.ToList(), 1);
                    }
                }
            }
            catch (Exception eX)
            {
                Logger?.WriteException(eX);
            }

            return dtItens;
        }

        /// <summary>
        /// Walks nested items recursively, indenting each level with one tab per level and tagging
        /// rows S followed by the level. For example, at level 2 names start with two tabs and are
        /// tagged S2, and their notes start with four tabs and are tagged S3. An exception here is
        /// logged and stops only the current list, leaving the rows already added.
        /// </summary>
        private void IterarSubItensMeldania(DataTable dtItens, List<MdPedidoItemDto> subList, int nivel)
        {
            try
            {
                var _tab = "\t";
                var espacosEsq = "";
                for (var i = 1; i <= nivel; i++)
                {
                    espacosEsq += _tab;
                }

                foreach (var subItem in subList)
                {
                    dtItens.Rows.Add($"{espacosEsq}{subItem.NomeProduto}", subItem.Quantidade, subItem.ValorUnitario, "S" + nivel);

                    if (subItem.Observacoes != null)
                    {
                        dtItens.Rows.Add($"{espacosEsq}{espacosEsq}* {subItem.Observacoes}", null, null, "S" + (nivel + 1));
                    }

                    if (subItem.MdItensFilhosDto != null)
                    {
                        IterarSubItensMeldania(dtItens, subItem.MdItensFilhosDto.ToList(), nivel + 1);
                    }
                }
            }
            catch (Exception eX)
            {
                Logger?.WriteException(eX);
            }
        }

        /// <summary>
        /// Sends the refused status with the justification as Notes. It returns true only when the
        /// platform reports no error; a token failure, a missing auth service or a platform error
        /// is logged and becomes false, so callers cannot tell these causes apart.
        /// </summary>
        public async Task<bool> RejeitarPedidoMeldaNia(string guidPedidoMeldaNia, string justificativa)
        {
            try
            {
                var responseToken = await srvAuth.GetRefreshedAccessTokenAsync();
                responseToken.ThrowWhenFalse();
                var accesstoken = responseToken.Model;

                if (string.IsNullOrEmpty(accesstoken))
                    throw new UnauthorizedAccessException();

                var request = new ChangeOrderStatusRequest(guidPedidoMeldaNia, ((int)MdPedidoStatusEnum.Recusado).ToInt32(), accesstoken)
                {
                    Notes = justificativa
                };

                var response = await _meldaNiaClient.Sales.ChangeOrderStatusAsync(request);

                if (response.HasError())
                {
                    throw new Exception(response.ErrorMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }

            return false;
        }

        /// <summary>
        /// Marks the order as served and passes the local order number as ReferenceId. Failures are
        /// handled as in RejeitarPedidoMeldaNia and return false.
        /// </summary>
        public async Task<bool> AtenderPedidoMeldaNia(string guidPedidoMeldaNia, int codigoPedidoFirebird)
        {
            try
            {
                var responseToken = await srvAuth.GetRefreshedAccessTokenAsync();
                responseToken.ThrowWhenFalse();
                var accesstoken = responseToken.Model;

                if (string.IsNullOrEmpty(accesstoken))
                    throw new UnauthorizedAccessException();

                var request = new ChangeOrderStatusRequest(guidPedidoMeldaNia, ((int)MdPedidoStatusEnum.Atendido).ToInt32(), accesstoken)
                {
                    ReferenceId = codigoPedidoFirebird
                };

                var response = await _meldaNiaClient.Sales.ChangeOrderStatusAsync(request);

                if (response.HasError())
                {
                    throw new Exception(response.ErrorMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }

            return false;
        }

        /// <summary>
        /// A general status change with the same token handling and error check as the two methods
        /// above, except that the exception is logged and thrown again instead of being turned into
        /// false.
        /// </summary>
        public async Task<bool> AlterarStatusPedidoMeldaNia(string guidPedidoMeldaNia, MdPedidoStatusEnum status)
        {
            try
            {
                var responseToken = await srvAuth.GetRefreshedAccessTokenAsync();
                responseToken.ThrowWhenFalse();
                var accesstoken = responseToken.Model;

                if (string.IsNullOrEmpty(accesstoken))
                    throw new UnauthorizedAccessException();

                var request = new ChangeOrderStatusRequest(guidPedidoMeldaNia, ((int)status).ToInt32(), accesstoken);
                var response = await _meldaNiaClient.Sales.ChangeOrderStatusAsync(request);

                if (response.HasError())
                {
                    throw new Exception(response.ErrorMessage);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Retorna o status do pedido MeldaNia pelo Id Guid do pedido
        /// </summary>
        /// <param name="guidPedidoMeldaNia"></param>
        /// <returns></returns>
        public async Task<SingleResponse<int>> ObterPedidoStatusMeldaNia(Guid guidPedidoMeldaNia)
        {
            SingleResponse<int> retorno = new SingleResponse<int>();

            try
            {
                retorno = await ApiHelper.ApiMd.ObterPedidoStatus(guidPedidoMeldaNia);
                // A zero status from the API is treated as a failure with a fixed message, even
                // when the call itself succeeded.
                if (retorno.Success && retorno.Model == 0)
                {
                    retorno.Success = false;
                    retorno.ErrorMessage = PedidoOnlineRes.ImpossivelValidarStatusPedido;
                }
            }
            catch (Exception ex)
            {
                retorno.Success = false;
                retorno.ErrorMessage = ex.RetornaExcecaoDetalhadaComInner();
                Logger?.WriteException(ex);
            }

            return retorno;
        }

        public static string RetornaDescricaoStatusMeldaNia(int codigoStatus)
        {
            try
            {
                // Turns a status code into the enum's description; any exception raised during the
                // lookup gives null.
                return ((MdPedidoStatusEnum)codigoStatus).GetDescription();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Inclui os pagamentos efetuados pelo cliente na forma de pagamento indicada para o pedido
        /// </summary>
        /// <param name="codigoPedido"></param>
        /// <param name="codigoCaixa"></param>
        /// <param name="pedidoFromJsonMd"></param>
        /// <param name="formasNaoEncontradas"></param>
        /// <param name="habilitaPagamentosPrevistos"></param>
        public void AdicionarPagamentoFromMeldaNia(int codigoPedido,
                                                   int? codigoCaixa,
                                                   MdPedidoDto pedidoFromJsonMd,
                                                   List<MdPagamentoDto> formasNaoEncontradas,
                                                   bool habilitaPagamentosPrevistos,
                                                   CALVONO.Consumer.Data.Context.ConsumerContext db)
        {
            // Payments are matched by code: the platform's CodigoMetodoPagto must equal the CODIGO
            // of a live local FORMASPAGAMENTO row. Unmatched payments are appended to the caller's
            // formasNaoEncontradas list, which is never cleared here, and nothing is recorded for
            // them. An order with no payment list returns at once.
            if (pedidoFromJsonMd.MdPagamentosDto == null) return;

            foreach (var itemPagamentoMeldaNia in pedidoFromJsonMd.MdPagamentosDto)
            {
                // Verifica se a forma de pagamento recebida do MD está associada com uma forma local
                FORMASPAGAMENTO formaPagamentoLocal = db.FORMASPAGAMENTO.FirstOrDefault(f => f.CODIGO == itemPagamentoMeldaNia.CodigoMetodoPagto && f.DATADELETE == null);
                if (formaPagamentoLocal == null)
                {
                    // Forma de Pagamento não tem vínculo
                    formasNaoEncontradas.Add(itemPagamentoMeldaNia);
                    continue;
                }

                // Está vinculada a uma forma local, verificar se é a operadora correta
                var prazoOperadoraVinculada = formaPagamentoLocal.FORMAPAGAMENTOPRAZO.FirstOrDefault(p => !p.DATADELETE.HasValue && p.OPERADORACARTAO.CODIGO == itemPagamentoMeldaNia.CodigoBandeira);
                // A form with no live term records accepts any card brand and leaves
                // OperadoraCartao null. A form with live terms must have one whose operator code
                // equals CodigoBandeira. For example, with live terms for brands 3 and 7, a
                // payment with brand 5 is rejected.
                if (formaPagamentoLocal.FORMAPAGAMENTOPRAZO.Any(p => !p.DATADELETE.HasValue) && prazoOperadoraVinculada == null)
                {
                    // Não é a operadora do cartão, registra erro
                    formasNaoEncontradas.Add(itemPagamentoMeldaNia);
                    continue;
                }

                // The online-payment codes are fetched from the payment-form service once for each
                // matched payment, and they affect only the text of the note.
                var responseCodigosOnline = SrvFactory.CriarFormaPagamentoService().RetornaCodigosPagamentosOnline();
                responseCodigosOnline.ThrowWhenFalse();
                var codigosPagamentosOnline = responseCodigosOnline.Model;

                // Verifica se o caixa está aberto para pagamento efetivo
                if (CALVONO.Common.clsParametros.CodigoCaixaAberto != null)
                {
                    // Caixa aberto, registrar pagamento através do serviço de pagamento
                    var pagamentoComandaInfoModel = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoInfoModel();

                    // The open-cashier path is chosen by the global
                    // clsParametros.CodigoCaixaAberto, not by the codigoCaixa argument, which is
                    // only copied into the model here.
                    pagamentoComandaInfoModel.CodigoPedido = codigoPedido;
                    pagamentoComandaInfoModel.CodigoCaixa = codigoCaixa;
                    pagamentoComandaInfoModel.CodigoFormaPagamento = formaPagamentoLocal.CODIGO;
                    pagamentoComandaInfoModel.Valor = itemPagamentoMeldaNia.Valor;

                    // Change is computed only for method code 1, and only when TrocoPara exceeds
                    // Valor. For example, Valor 42 with TrocoPara 50 gives ValorTroco 8.
                    if (itemPagamentoMeldaNia.TrocoPara > itemPagamentoMeldaNia.Valor && itemPagamentoMeldaNia.CodigoMetodoPagto == 1)
                    {
                        pagamentoComandaInfoModel.ValorTroco = itemPagamentoMeldaNia.TrocoPara - itemPagamentoMeldaNia.Valor;
                    }

                    pagamentoComandaInfoModel.OperadoraCartao = prazoOperadoraVinculada?.CODIGOOPERADORACARTAO;

                    var observacao = PedidoOnlineRes.PagLancAut;

                    // The first rule that matches sets the note. Codes 1 and 18 get the plain
                    // automatic-entry text; next, codes in the online list get the paid-online
                    // prefix; next, any payment with a positive CodigoBandeira gets the
                    // bring-the-machine prefix; anything else gets the plain text.
                    if (itemPagamentoMeldaNia.CodigoMetodoPagto == 1 || itemPagamentoMeldaNia.CodigoMetodoPagto == 18)
                    {
                        pagamentoComandaInfoModel.Observacao = $"{observacao}";
                    }
                    else if (codigosPagamentosOnline.Contains(itemPagamentoMeldaNia.CodigoMetodoPagto))
                    {
                        pagamentoComandaInfoModel.Observacao = $"{PedidoOnlineRes.PagPagoOnline} - {observacao}";
                    }
                    else if (itemPagamentoMeldaNia.CodigoBandeira > 0)
                    {
                        pagamentoComandaInfoModel.Observacao = $"{PedidoOnlineRes.PagLevarMaquina} - {observacao}";
                    }
                    else
                        pagamentoComandaInfoModel.Observacao = $"{observacao}";

                    // Codes 15 and 16 mark the payment as prepaid, and code 21 also stores the
                    // payment's Codigo as the authorization number.
                    pagamentoComandaInfoModel.PrePago = itemPagamentoMeldaNia.CodigoMetodoPagto == 15 || itemPagamentoMeldaNia.CodigoMetodoPagto == 16;

                    if(itemPagamentoMeldaNia.CodigoMetodoPagto == 21)
                    {
                        pagamentoComandaInfoModel.NumeroAutorizacao = itemPagamentoMeldaNia.Codigo.ToString(); //região para salvar a transationId dos paghub
                    }

                    SrvCreator.CriarPagamentoService().AdicionarPagamento(pagamentoComandaInfoModel);
                }
                else
                {
                    // Caixa fechado, registrar pagamento previsto
                    if (habilitaPagamentosPrevistos)
                    {
                        // With the cashier closed, payments are recorded as forecasts only when
                        // habilitaPagamentosPrevistos is true. Otherwise a matched payment is not
                        // recorded at all.
                        var pagamentoPrevistoInfoModel = new Consumer.ServiceAbstractions.Services.Financas.PagamentoModels.PagamentoPrevistoInfoModel();

                        pagamentoPrevistoInfoModel.CodigoPedido = codigoPedido;
                        pagamentoPrevistoInfoModel.CodigoFormaPagamento = formaPagamentoLocal.CODIGO;
                        pagamentoPrevistoInfoModel.Valor = itemPagamentoMeldaNia.Valor;
                        // On this path, change is derived for any method code whenever TrocoPara
                        // exceeds Valor, and no authorization number is stored.
                        if (itemPagamentoMeldaNia.TrocoPara > itemPagamentoMeldaNia.Valor)
                        {
                            pagamentoPrevistoInfoModel.ValorTroco = itemPagamentoMeldaNia.TrocoPara - itemPagamentoMeldaNia.Valor;
                        }

                        pagamentoPrevistoInfoModel.OperadoraCartao = prazoOperadoraVinculada?.CODIGOOPERADORACARTAO;

                        var observacao = PedidoOnlineRes.PagLancAut;

                        if (itemPagamentoMeldaNia.CodigoMetodoPagto == 1 || itemPagamentoMeldaNia.CodigoMetodoPagto == 18)
                        {
                            pagamentoPrevistoInfoModel.Observacao = $"{observacao}";
                        }
                        else if (codigosPagamentosOnline.Contains(itemPagamentoMeldaNia.CodigoMetodoPagto))
                        {
                            pagamentoPrevistoInfoModel.Observacao = $"{PedidoOnlineRes.PagPagoOnline} - {observacao}";
                        }
                        else if (itemPagamentoMeldaNia.CodigoBandeira > 0)
                        {
                            pagamentoPrevistoInfoModel.Observacao = $"{PedidoOnlineRes.PagLevarMaquina} - {observacao}";
                        }
                        else
                            pagamentoPrevistoInfoModel.Observacao = $"{observacao}";

                        pagamentoPrevistoInfoModel.PrePago = itemPagamentoMeldaNia.CodigoMetodoPagto == 15 || itemPagamentoMeldaNia.CodigoMetodoPagto == 16;

                        SrvCreator.CriarPagamentoService().AdicionarPagamentoPrevisto(pagamentoPrevistoInfoModel);
                    }
                }
            }
        }

        public async Task<ExecutionResponse> RecusarPedidoMeldaNia(PedidoOnlineViewModel pedidoSelecionado, string justificativa)
        {
            ExecutionResponse result = null;
            // Deserialization happens outside any try block, so malformed JSON throws to the
            // caller before any check is made.
            MdPedidoDto pedidoFromJson = JsonConvert.DeserializeObject<MdPedidoDto>(pedidoSelecionado.Json);

            // An order already linked to a point-of-sale order is not refused, remotely or locally.
            using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
            {
                var codigoPedidoConsumer = db.MELDANIAPEDIDO.Where(p => p.CODIGOPEDIDOMELDANIA == pedidoFromJson.Codigo).Select(p => p.CODIGOPEDIDOCONSUMER).FirstOrDefault();
                if (codigoPedidoConsumer != null)
                    return new ExecutionResponse(false, string.Format(PedidoOnlineRes.PedidoJaAtendidoImpossivelRecusar, codigoPedidoConsumer));
            }

            // Otherwise the order is refused remotely first; the local row is deleted only when the
            // remote call succeeds. If the row is missing, `result` stays null and null is returned.
            if (await RejeitarPedidoMeldaNia(pedidoFromJson.CodigoGuid.ToString(), justificativa))
            {
                using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
                {
                    var codigoPedido = pedidoFromJson.Codigo;
                    MELDANIAPEDIDO meldaNiaPedido = db.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == codigoPedido);
                    if (meldaNiaPedido != null)
                    {
                        // An order linked to a point-of-sale order after the check above is not
                        // deleted locally, even though the remote refusal has already gone through.
                        if (meldaNiaPedido.CODIGOPEDIDOCONSUMER == null)
                        {
                            meldaNiaPedido.DATADELETE = DateTime.Now;
                            db.SaveChanges();

                            result = new ExecutionResponse(true, PedidoOnlineRes.PedidoRecusado);
                        }
                        else result = new ExecutionResponse(false, string.Format(PedidoOnlineRes.PedidoJaAtendidoImpossivelRecusar, meldaNiaPedido.CODIGOPEDIDOCONSUMER));
                    }
                }
            }
            else
            {
                // When the remote refusal fails, the local row is left untouched.
                result = new ExecutionResponse(false, PedidoOnlineRes.ImpossivelRealizarOperacaoRemotamente);
            }

            return result;
        }

        public async Task<SingleResponse<bool>> RetornaMeldaNiaPublicadoAtivoAsync()
        {
            bool meldaNiaPublicado = false;

            try
            {
                // A read-only form of the menu check. It returns true only when a menu exists, is
                // returned, and has no DataDelete, and it saves nothing; failures are logged and
                // wrapped in the response.
                var result = await ApiHelper.ApiMd.CardapioExiste();

                if (result?.Model ?? false)
                {
                    var response = await ApiHelper.ApiMd.ObterCardapioNovo();
                    if (response?.Model != null)
                    {
                        if (response.Model.DataDelete == null)
                            meldaNiaPublicado = true;
                    }
                }

                return new SingleResponse<bool>(meldaNiaPublicado);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        public void PersistirParametrosMeldaNiaBD(MdCardapioDto cardapio)
        {
            // Writes the same seven parameters and notice flag as the menu load, for a menu the
            // caller already holds. DataUltimaPublicacao must have a value, and exceptions reach
            // the caller because this method has no try block.
            var srvConfig = SrvCreator.CriarConfiguracaoService();
            srvConfig.Salvar(ParametrosEnum.EnderecoMeldania, cardapio.Url);
            srvConfig.Salvar(ParametrosEnum.MdUltimaPublicacao, cardapio.DataUltimaPublicacao.Value.ToString());
            srvConfig.Salvar(ParametrosEnum.OneSignalAppId, cardapio.OneSignalAppId.ToStringOrEmptyString());
            srvConfig.Salvar(ParametrosEnum.OneSignalRestApiKey, cardapio.OneSignalRestApiKey.ToStringOrEmptyString());
            srvConfig.Salvar(ParametrosEnum.MdCodigoCardapio, cardapio.Codigo.ToString());
            srvConfig.Salvar(ParametrosEnum.MdHabilitarChat, cardapio.HabilitarChat.ToString());
            srvConfig.Salvar(ParametrosEnum.MeldaniaVersao, cardapio.MeldaniaVersao?.ToString());

            VerificarComunicadoPagSeguro(cardapio, srvConfig);
        }

        /// <summary>
        /// Retorna todos os códigos das formas de pagamento de uso online
        /// </summary>
        /// <returns></returns>
        private List<int> RetornaCodigosPagamentosOnline()
        {
            List<int> codigosPagamentosOnline = new List<int>();

            using (var db = new CALVONO.Consumer.Data.Context.ConsumerContext(Settings.Conexao))
            {
                // The online codes here are the active, non-deleted forms flagged ONLINE, read
                // directly from the database with this instance's connection string.
                codigosPagamentosOnline = db.FORMASPAGAMENTO.Where(x => x.ATIVO == 1 && x.ONLINE == 1 && x.DATADELETE == null).Select(x => x.CODIGO).ToList();
            }

            return codigosPagamentosOnline;
        }

        #endregion

        /// <summary>
        /// Holds the recovery record for one order, shared through the static dictionary. A new
        /// entry has zero attempts and MinValue as its next allowed time, so its first attempt is
        /// allowed immediately. Both fields are changed only while the in-progress flag is held.
        /// </summary>
        private class EstadoRecuperacao
        {
            public int Tentativas;
            public DateTime ProximaTentativa = DateTime.MinValue;
        }
    }
}
