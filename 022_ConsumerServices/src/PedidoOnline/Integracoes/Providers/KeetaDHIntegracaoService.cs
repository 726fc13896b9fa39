/*
 * Connects the application to one delivery provider through the hub object held in BlocoDH, and
 * pulls that provider's order events. CarregarConfiguracaoInternal reads the provider's stored
 * settings and is reused by Inicializar, VerificarConfiguracaoAsync and InicializarServico.
 * InicializarServico then applies the premium-subscription rule and records the result in the
 * static ready flag behind Ready. The hub-connection methods (link request, redirect data, token
 * authorization, store linking) each delegate to the hub and turn exceptions into failed responses
 * instead of throwing. BlocoDH and Settings are settable properties that must be assigned before
 * these methods run, because they are dereferenced without checks.
 */
using Consumer.Common.Idiomas;
using Consumer.Common.Versoes;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Services.PedidoOnline.Modelos;
using Consumer.ServiceAbstractions.Services;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using Newtonsoft.Json;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    public class KeetaDHIntegracaoService : ServiceContext, IIntegracaoService<EventoModel>
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this class. Only InicializarServico
        /// writes it, and it keeps its previous value when that method catches an exception.
        /// </summary>
        private static bool ready;
        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        public bool Ready
        {
            get
            {
                return ready;
            }
        }

        public string ProviderName => "Keeta";
        public AppSettingsModel DeliveryHubConfigModel { get; private set; }
        /// <summary>
        /// Filled as a side effect of CarregarConfiguracaoInternal and read only there, to test for
        /// the authorization token.
        /// </summary>
        private KeetaConfig apiConfig;

        #region MODELO_INTEGRACAO
        /// <summary>
        /// Identifies this integration in every hub call. It is cast to short for settings and
        /// event reads and to int for token authorization.
        /// </summary>
        private OrderOriginProvider provider = OrderOriginProvider.Keeta;
        public KeetaDHIntegracaoService()
        {
        }
        /// <summary>
        /// Runs the base initialization before loading the provider settings. The boolean result of
        /// the load is discarded, so a missing token does not stop initialization.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            CarregarConfiguracaoInternal();
        }
        /// <summary>
        /// Returns true only when a stored settings record exists and its auth token is non-empty.
        /// A null record leaves apiConfig null, and the method returns false. It also replaces
        /// DeliveryHubConfigModel and apiConfig on every call, so callers see the latest stored
        /// values.
        /// </summary>
        private bool CarregarConfiguracaoInternal()
        {
            bool retorno = false;

            DeliveryHubConfigModel = BlocoDH.DeliveryHubData.Ler((short)provider);
            apiConfig = DeliveryHubConfigModel?.KeetaConfig;

            if (!string.IsNullOrEmpty(apiConfig?.AuthToken))
            {
                retorno = true;
            }

            return retorno;
        }
        /// <summary>
        /// Reloads the settings and wraps the token check in a response. Any exception from the
        /// read is logged and returned inside the response instead of being thrown.
        /// </summary>
        public async Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null)
        {
            SingleResponse<bool> response;

            try
            {
                response = new SingleResponse<bool>(CarregarConfiguracaoInternal());
            }
            catch (Exception erro)
            {
                Logger?.WriteException(erro);

                response = new SingleResponse<bool>(erro);
            }

            return await Task.FromResult(response);
        }
        /// <summary>
        /// Decides whether the integration may run, and stores that decision in ready.
        /// </summary>
        public SingleResponse<bool> InicializarServico()
        {
            SingleResponse<bool> response = null;

            try
            {
                // Premium means a premium version type and a non-null subscription. Both
                // conditions are required.
                bool isPremium = Settings.VersaoConsumer.TipoVersao == TipoVersaoEnum.Premium
                 && Settings.Assinatura is not null;


                bool resultado = CarregarConfiguracaoInternal();
                // The provider is refused only when it is configured but the subscription is not
                // premium. For example, with a token present and a non-premium version, the
                // response carries the premium-only message. Without a token, the load result
                // (false) is returned as is.
                if (resultado && !isPremium)
                {
                    response = new SingleResponse<bool>(false, $"Somente assinatura premium pode ter {ProviderName} configurado.");
                }
                else
                {
                    response = new SingleResponse<bool>(resultado);
                }

                ready = response.Model;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Wraps the original exception so callers get a restart hint while the cause is
                // kept as the inner exception.
                response = new SingleResponse<bool>(new Exception($"Não foi possível inicializar {ProviderName}, reinicie o Consumer.", ex));
            }

            return response;
        }
        #endregion

        #region Conectar ao Delivery Hub
        /// <summary>
        /// Asks the hub for the provider's integration URL, passing the caller's redirect link and
        /// null for the second argument. A null or empty URL is treated as a failure with a
        /// connectivity hint, not as an exception.
        /// </summary>
        public async Task<SingleResponse<string>> SolicitarLinkIntegracaoAsync(string linkRedirecionamento)
        {
            SingleResponse<string> response;
            try
            {
                SolicitacaoLinkParam solicitacaoLinkParam = new() { LinkRedirecionamento = linkRedirecionamento };

                string? url = await BlocoDH!.DeliveryHub!.SolicitarLinkIntegracao(provider, null, solicitacaoLinkParam);

                if (!string.IsNullOrEmpty(url))
                {
                    response = new SingleResponse<string>(url);
                }
                else
                {
                    response = new SingleResponse<string>(false, $"Não foi retornado o link de integração com o {provider.ToString()}. Verifique sua internet e tente novamente mais tarde.");
                }
            }
            catch (HttpRequestException httpEx)
            {
                response = new SingleResponse<string>(httpEx, "Erro na requisição HTTP ao solicitar link de integração. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(httpEx);
            }
            catch (TimeoutException timeoutEx)
            {
                response = new SingleResponse<string>(timeoutEx, "Tempo de espera foi excedido ao solicitar link de integração. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(timeoutEx);
            }
            catch (OperationCanceledException cancelEx)
            {
                response = new SingleResponse<string>(cancelEx, "Task foi cancelada ao solicitar link de integração. Tente novamente mais tarde.");
                Logger?.WriteException(cancelEx);
            }
            catch (Exception ex)
            {
                response = new SingleResponse<string>(ex);
                Logger?.WriteException(ex);
            }

            return response;
        }
        /// <summary>
        /// Hands the redirect URL to the hub to store authorization data. This path runs
        /// synchronously and does not log a failure; it returns the exception wrapped in a
        /// response.
        /// </summary>
        public IExecutionResponse SalvarDadosRedirecionamento(string url)
        {
            try
            {
                BlocoDH!.DeliveryHub!.SalvarDadosAutorizacao(provider, null, url);

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new SingleResponse<ExecutionResponse>(ex);
            }
        }
        public async Task<IExecutionResponse> AutorizarTokenAcessoAsync()
        {
            IExecutionResponse response;
            try
            {
                // A false result from the hub means authorization was refused, and the user is
                // asked to check the authorization code. Exceptions are mapped to connectivity,
                // timeout or cancellation messages.
                bool result = await BlocoDH.DeliveryHub.AutorizarTokenAcesso((int)provider);

                if (result)
                {
                    response = new ExecutionResponse();
                    Logger?.WriteInfo("Token Keeta autorizado com sucesso.");
                }
                else
                {
                    response = new ExecutionResponse(false, $"Não foi possível autorizar a integração com o {OrderOriginProvider.Keeta.ToString()}. Verifique se o código de autorização está correto e tente novamente.");
                }
            }
            catch (HttpRequestException httpEx)
            {
                response = new ExecutionResponse(false, $"Erro na requisição HTTP ao autorizar o token de acesso. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(httpEx);
            }
            catch (TimeoutException timeoutEx)
            {
                response = new ExecutionResponse(false, $"Tempo de espera foi excedido ao autorizar o token de acesso. Verifique sua internet e tente novamente mais tarde.");
                Logger?.WriteException(timeoutEx);
            }
            catch (OperationCanceledException cancelEx)
            {
                response = new ExecutionResponse(false, $"Task foi cancelada ao autorizar o token de acesso. Tente novamente mais tarde.");
                Logger?.WriteException(cancelEx);
            }
            catch (Exception e)
            {
                response = new ExecutionResponse(e);
                Logger?.WriteException(e);
            }

            return response;
        }
        public async Task<IExecutionResponse> VincularLojaAsync()
        {
            IExecutionResponse response;

            try
            {
                // The hub's own response is passed through unchanged. Only thrown exceptions are
                // converted here.
                response = await BlocoDH!.DeliveryHub!.VincularLojaAsync(provider);
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new ExecutionResponse(e);
            }

            return response;
        }
        #endregion

        #region Serviço
        /// <summary>
        /// Receives the provider's pending events from the hub. It returns only the placed and
        /// scheduled-placed ones as new orders, and the message carries the event counts.
        /// </summary>
        public async Task<ListResponse< EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            List<EventoModel> pedidosAdicionados = new List<EventoModel>();
            ListResponse<EventoModel> response;

            try
            {
                var qtdEventos = 0;
                var qtdIntegrados = 0;
                var sucesso = true;

                List<EventoModel>? eventos = await BlocoDH!.DeliveryHub!.ReceberEventos((short)OrderOriginProvider.Keeta);

                // A null event list leaves all counts at zero and success true, so an empty poll
                // is not an error.
                if (eventos != null)
                {
                    qtdEventos = eventos.Count();
                    qtdIntegrados = eventos.Count();

                    pedidosAdicionados = eventos.Where(p => p.Type == StatusOrderIntegration.Placed || p.Type == StatusOrderIntegration.PlacedSchedule).ToList();


                    // Any event not marked as processed sets the overall result to failure and
                    // logs its external order id and message. The other events are still returned.
                    // For example, 4 events with 2 placed and 1 unprocessed returns the 2 placed
                    // orders with success false.
                    foreach (var evento in eventos.Where(p => !p.Processed).ToList())
                    {
                        sucesso = false;
                        Logger?.WriteError("ExternalId: " + evento.ExternalOrderId + " - Message: " + evento.Message);
                    }
                }

                var msg = string.Format(PedidoOnlineRes.EventosPedidosAdicionadosIntegrados, qtdEventos, pedidosAdicionados.Count, qtdIntegrados);
                response = new ListResponse<EventoModel>(sucesso, msg, pedidosAdicionados);
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new ListResponse<EventoModel>(e);
            }

            return response;
        }
        #endregion
    }
}
