/*
 * Connects one custom API provider, held in CustomApiProvider, to the integration service
 * contract: it loads that provider's configuration from BlocoDH.DeliveryHubData, reports whether
 * the provider is usable, and pulls its pending events from BlocoDH.DeliveryHub.
 * CustomApiProvider, BlocoDH and Settings are assigned from outside after construction; each
 * member that reads the provider checks it for null first, while BlocoDH and Settings are read
 * without checks. CarregarConfiguracaoInternal is the shared step, storing apiConfig and treating
 * a non-empty AccessToken as configured. InicializarServico adds the subscription rule to that
 * check and is the only place that sets ready.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.CustomApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    public class ApiTerceiroDHIntegracaoService : ServiceContext, IIntegracaoService<EventoModel>
    {
        /// <summary>
        /// Per instance, so each service reports the readiness of the provider it holds.
        /// </summary>
        private bool ready;
        /// <summary>
        /// Replaced on every load by CarregarConfiguracaoInternal, and null when the stored model
        /// has no DeliveryCustomApiConfig.
        /// </summary>
        private DeliveryCustomApiConfig apiConfig;
        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        public CustomApiProvider CustomApiProvider { get; set; }

        public bool Ready => ready;

        /// <summary>
        /// Gives "ND" while no provider is assigned.
        /// </summary>
        public string ProviderName => CustomApiProvider?.Name ?? "ND";

        public ApiTerceiroDHIntegracaoService()
        {
            
        }

        /// <summary>
        /// With no provider assigned, nothing is loaded. Otherwise the load result is discarded,
        /// and an exception from it is not caught here.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            if (CustomApiProvider == null)
            {
                return;
            }

            CarregarConfiguracaoInternal();
        }

        /// <summary>
        /// Returns true only when a provider is set and the loaded config has a non-empty
        /// AccessToken; a null config or an empty token gives false. A null model from Ler throws
        /// at the next line, which VerificarConfiguracaoAsync and InicializarServico catch.
        /// </summary>
        private bool CarregarConfiguracaoInternal()
        {
            bool ok = false;

            if (CustomApiProvider == null)
            {
                return ok;
            }

            AppSettingsModel configModel = BlocoDH.DeliveryHubData.Ler(CustomApiProvider.Id);
            apiConfig = configModel.DeliveryCustomApiConfig;

            if (!string.IsNullOrEmpty(apiConfig?.AccessToken))
            {
               ok = true;
            }

            return ok;
        }

        /// <summary>
        /// subProviderId is not read. The check runs synchronously and is wrapped in a completed
        /// task; an exception is logged and returned inside the response.
        /// </summary>
        public async Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId = null)
        {
            SingleResponse<bool> response;
            try
            {
                response = new SingleResponse<bool>(CarregarConfiguracaoInternal());
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new SingleResponse<bool>(e);
            }
           
            return await Task.FromResult(response);
        }

        public SingleResponse<bool> InicializarServico()
        {
            SingleResponse<bool> response;
            
            if (CustomApiProvider == null)
            {
                response = new SingleResponse<bool>(false, "Dados do provedor não informado.");
                return response;
            }

            try
            {
                // Counts as subscribed only for the Premium version with a non-null Assinatura.
                bool possuiAssinatura = Settings.VersaoConsumer.TipoVersao == Common.Versoes.TipoVersaoEnum.Premium && Settings.Assinatura != null;
                bool ok = CarregarConfiguracaoInternal();

                // Outcomes: configured and subscribed gives true; configured but not subscribed
                // gives false with this message; not configured gives a plain false, whatever the
                // subscription.
                if (ok && !possuiAssinatura)
                {
                    response = new SingleResponse<bool>(false, "Somente assinatura premium pode ter iFood configurado. Utilize o Gestor de Pedidos do iFood e entre em contato com o nosso suporte.");
                }
                else
                {
                    response = new SingleResponse<bool>(ok);
                }

                // Set only when no exception was thrown, so a failure keeps the previous value.
                ready = response.Model;

            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The original exception is kept as the inner exception of the one returned.
                response = new SingleResponse<bool>(new Exception("Não foi possível inicializar o DeliveryCustom, reinicie o Consumer.", ex));
            }
            return response;
        }

        /// <summary>
        /// Does not check ready. For example, 5 events with 2 OrderAdded and 1 unprocessed give
        /// totals 5, 2 and 5, success false, and a returned list of the 2 added events.
        /// </summary>
        public async Task<ListResponse<EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            int qtdEventos = 0;
            int qtdIntegrados = 0;
            bool sucesso = true;
            List<EventoModel> pedidosAdicionados = new List<EventoModel>();

            try
            {
                if (CustomApiProvider == null)
                {
                    return new ListResponse<EventoModel>(false, "Provider não definido!");
                }

                // When the hub returns null, all counts stay 0 and success stays true.
                var eventos = await BlocoDH.DeliveryHub.ReceberEventos(CustomApiProvider.Id);

                // Pedidos Adicionados
                if (eventos != null)
                {
                    qtdEventos = eventos.Count();
                    qtdIntegrados = eventos.Count();

                   pedidosAdicionados = eventos.Where(p => p.Type == StatusOrderIntegration.OrderAdded).ToList();

                    // An unprocessed event marks the whole batch unsuccessful and is logged as an
                    // error, but it still counts in both totals.
                    var eventosComFalha = eventos.Where(p => !p.Processed).ToList();

                    foreach (var evento in eventosComFalha)
                    {
                        sucesso = false;
                        Logger?.WriteError($"ExternalId: {evento.ExternalOrderId} - Message: {evento.Message}");
                    }
                }

              
                // The placeholders are filled in this order: total events, added orders,
                // integrated events.
                string mensagemFinal = string.Format(PedidoOnlineRes.EventosPedidosAdicionadosIntegrados, qtdEventos, pedidosAdicionados.Count, qtdIntegrados);

                return new ListResponse<EventoModel>(sucesso, mensagemFinal, pedidosAdicionados);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<EventoModel>(ex);
            }
        }
    }
}
