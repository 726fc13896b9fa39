/*
 * Connects the store to 99Food through the Delivery Hub layer in BlocoDH, always passing the
 * Ninetyfood provider. Settings and BlocoDH must be assigned before Inicializar or
 * InicializarServico runs, because loading the configuration reads through BlocoDH.
 * InicializarServico checks both the stored configuration and the subscription, then sets a static
 * ready flag shared by all instances. The other operations (event polling, store linking, and
 * reading or changing store status) delegate to the hub. They log any exception and turn it into a
 * failed response.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Versoes;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Consumer.Services;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    /// <summary>
    /// Motor de integração da 99Food/DiDi Food via Delivery Hub.
    /// </summary>
    public class DidiDHIntegracaoService : ServiceContext, IIntegracaoService<EventoModel>
    {
        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        /// <summary>
        /// This field is static, so the readiness set by one instance's InicializarServico is seen
        /// by every instance through Ready.
        /// </summary>
        private static bool ready = false;
        public bool Ready => ready;
        public string ProviderName => "99Food";

        /// <summary>
        /// Configuração de chaves/tokens da 99Food associada à loja.
        /// Populada ao carregar a configuração do Delivery Hub (provedor 9).
        /// </summary>
        public AppSettingsModel? DeliveryHubConfigModel { get; private set; }

        /// <summary>
        /// Holds the DidiConfig of the last loaded configuration; only its AuthToken is read in
        /// this class.
        /// </summary>
        private DeliveryIntegration.Domain.Models.Didi.DidiConfig? apiConfig = null;

        public DidiDHIntegracaoService() { }

        public override void Inicializar()
        {
            base.Inicializar();
            // The boolean result is ignored here; only InicializarServico sets readiness.
            CarregarConfiguracaoInternal();
        }

        /// <summary>
        /// Reloads the Ninetyfood record from the hub data store on every call, replacing
        /// DeliveryHubConfigModel and apiConfig. It returns true only when the record exists and
        /// has a non-empty AuthToken.
        /// </summary>
        private bool CarregarConfiguracaoInternal()
        {
            bool res = false;
            DeliveryHubConfigModel = BlocoDH.DeliveryHubData.Ler((short)DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.Ninetyfood);
            apiConfig = DeliveryHubConfigModel?.DidiConfig;
            if (!string.IsNullOrEmpty(apiConfig?.AuthToken))
                res = true;
            return res;
        }

        /// <summary>
        /// Verificação da configuração via Delivery Hub.
        /// </summary>
        public async Task<Consumer.CommonObjects.Responses.SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null)
        {
            Consumer.CommonObjects.Responses.SingleResponse<bool> result;
            try
            {
                // subProviderId is not used; the check runs synchronously and its result is
                // wrapped in a completed task.
                result = new Consumer.CommonObjects.Responses.SingleResponse<bool>(CarregarConfiguracaoInternal());
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                result = new Consumer.CommonObjects.Responses.SingleResponse<bool>(exc);
            }
            return await Task.FromResult(result);
        }

        public Consumer.CommonObjects.Responses.SingleResponse<bool> InicializarServico()
        {
            Consumer.CommonObjects.Responses.SingleResponse<bool> result;
            try
            {
                // Premium here means a ConsumerProfissional version with a subscription present.
                bool hasPremium = Settings.VersaoConsumer.TipoVersao == TipoVersaoEnum.ConsumerProfissional
                                  && Settings.Assinatura != null;
                bool hasConfig = CarregarConfiguracaoInternal();
                // Config with premium gives true; config without premium gives false with a
                // message; no config gives false whatever the subscription.
                if (hasConfig && !hasPremium)
                {
                    result = new Consumer.CommonObjects.Responses.SingleResponse<bool>(false,
                        "Somente assinatura premium pode ter 99Food configurado.");
                }
                else
                {
                    result = new Consumer.CommonObjects.Responses.SingleResponse<bool>(hasConfig);
                }
                // ready changes only on this path, so after an exception it keeps its previous
                // value.
                ready = result.Model;
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                result = new Consumer.CommonObjects.Responses.SingleResponse<bool>(
                    new Exception("Não foi possível inicializar o 99Food, reinicie o Consumer.", exc));
            }
            return result;
        }

        /// <summary>
        /// Sondagem de novos pedidos via Delivery Hub: lê os eventos, conta, filtra os
        /// pedidos novos ou prontos para impressão e loga os que não foram processados.
        /// </summary>
        public async Task<Consumer.CommonObjects.Responses.ListResponse<EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            var pedidosAdicionados = new List<EventoModel>();
            Consumer.CommonObjects.Responses.ListResponse<EventoModel> result;
            try
            {
                int qtdEventos = 0;
                int qtdIntegrados = 0;
                bool sucesso = true;

                // A null event list leaves all counts at zero and success true, giving an empty
                // list.
                var events = await BlocoDH.DeliveryHub.ReceberEventos((short)DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.Ninetyfood);
                if (events != null)
                {
                    qtdEventos = events.Count();
                    // Both the event count and the integrated count are set to the total number of
                    // events received.
                    qtdIntegrados = events.Count();
                    // Only New and ReadyToPrint events are returned to the caller; all others are
                    // only counted.
                    pedidosAdicionados = events.Where(p => p.Type == StatusOrderIntegration.New
                                                        || p.Type == StatusOrderIntegration.ReadyToPrint).ToList();

                    // Any event not marked Processed makes the result a failure and is logged with
                    // its external order id and message. Events of returned types are still
                    // included in the list.
                    foreach (var ev in events.Where(p => !p.Processed).ToList())
                    {
                        sucesso = false;
                        Logger?.WriteError(String.Concat("ExternalId: ", ev.ExternalOrderId,
                                                         " - Message: ", ev.Message));
                    }
                }

                // The format receives, in order, the event count, the returned count and the
                // integrated count.
                string msgFmt = string.Format(PedidoOnlineRes.EventosPedidosAdicionadosIntegrados,
                                   qtdEventos, pedidosAdicionados.Count, qtdIntegrados);
                result = new Consumer.CommonObjects.Responses.ListResponse<EventoModel>(sucesso, msgFmt, pedidosAdicionados);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                result = new Consumer.CommonObjects.Responses.ListResponse<EventoModel>(exc);
            }
            return result;
        }

        public async Task<Consumer.CommonObjects.Responses.IExecutionResponse> VincularLojaAsync()
        {
            Consumer.CommonObjects.Responses.IExecutionResponse result;
            try
            {
                // The hub's response is returned as it is; only exceptions are converted here.
                result = await BlocoDH.DeliveryHub.VincularLojaAsync(
                    DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.Ninetyfood);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                result = new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
            return result;
        }

        public async Task<Consumer.CommonObjects.Responses.SingleResponse<LojaStatusModel>> ObterStatusLojaAsync()
        {
            Consumer.CommonObjects.Responses.SingleResponse<LojaStatusModel> result;
            try
            {
                var stNf = await BlocoDH.DeliveryHub.ObterStatusLojaAsync(
                    DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.Ninetyfood);
                stNf.ThrowWhenFalse();
                // Only the first status in the returned model is kept; a null or empty model
                // yields a null Model.
                result = new Consumer.CommonObjects.Responses.SingleResponse<LojaStatusModel>(stNf.Model?.FirstOrDefault());
            }
            catch (Exception exc)
            {
                // The caught exception is logged before any replacement, so the log keeps the
                // platform's own text.
                Logger?.WriteException(exc);
                // texto amigável quando o token ainda não foi validado pela 99Food
                if (exc.Message.Contains("Parameter error：auth_token Less than the minimum length", StringComparison.OrdinalIgnoreCase))
                    exc = new Exception("Token inválido: Não conseguimos validar sua integração com a 99Food.\r\nVerifique suas credenciais e confirme se sua loja ja foi vinculada ao Consumer na plataforma da 99Food.");
                // The response wraps either the replacement exception or the one that was caught.
                result = new Consumer.CommonObjects.Responses.SingleResponse<LojaStatusModel>(exc);
            }
            return result;
        }

        public async Task<Consumer.CommonObjects.Responses.IExecutionResponse> AlterarStatusLojaAsync(bool online)
        {
            Consumer.CommonObjects.Responses.IExecutionResponse result;
            try
            {
                // online is the target state and goes straight to the hub. Failures that are not
                // exceptions come back in the hub's own response.
                result = await BlocoDH.DeliveryHub.AlterarStatusLojaAsync(
                    DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.Ninetyfood, online);
            }
            catch (Exception exc)
            {
                Logger?.WriteException(exc);
                result = new Consumer.CommonObjects.Responses.ExecutionResponse(exc);
            }
            return result;
        }
    }
}
