/*
 * Connects the OpenDelivery origin to the integration service contract and adds logistics calls:
 * linking and unlinking a merchant, reading a delivery release, and requesting a courier. Each of
 * these goes to BlocoDH.DeliveryHub with OrderOriginProvider.OpenDelivery. Configuration is loaded
 * per sub-provider into DeliveryHubConfigModel, and a non-empty AuthToken counts as configured. A
 * load must happen before ChecarEProcessarFilaPedidosAsync, because that method reads the
 * sub-provider from the loaded model. Every method except Inicializar logs an exception and
 * returns it inside a response instead of throwing.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Consumer.Services.PedidoOnline.Integracoes.Providers
{
    public class OpenDeliveryDHInternalService : ServiceContext, IIntegracaoService<EventoModel>
    {
        /// <summary>
        /// Static, so all instances share one readiness value whichever sub-provider each has
        /// loaded. A successful load sets it to true, and a failed load leaves it unchanged.
        /// </summary>
        private static bool ready;
        private OpenDeliveryConfig apiConfig;

        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        public bool Ready => ready;
        /// <summary>
        /// Falls back to "OpenDelivery" until a config with a Provider has been loaded.
        /// </summary>
        public string ProviderName => DeliveryHubConfigModel?.OpenDeliveryConfig?.Provider?.ToString() ?? "OpenDelivery";
        /// <summary>
        /// Overwritten on each load with whatever Ler returns, which may be null.
        /// </summary>
        public AppSettingsModel DeliveryHubConfigModel { get; private set; }

        /// <summary>
        /// Unlike the other methods, an exception from the load reaches the caller here.
        /// </summary>
        public void Inicializar(short subProviderId)
        {
            base.Inicializar();
            CarregarConfiguracaoInternal(subProviderId);
        }

        /// <summary>
        /// Returns true only for a non-empty AuthToken; a null model or an empty token gives false.
        /// The null-conditional reads make a null model harmless here.
        /// </summary>
        private bool CarregarConfiguracaoInternal(short? subProviderId)
        {
            bool ok = false;

            // The sub-provider id goes to Ler unchanged and may be null.
            DeliveryHubConfigModel = BlocoDH.DeliveryHubData.Ler((short)OrderOriginProvider.OpenDelivery, subProviderId);
            apiConfig = DeliveryHubConfigModel?.OpenDeliveryConfig;

            if (!string.IsNullOrEmpty(apiConfig?.AuthToken))
            {
                ok = true;
                ready = true;
            }
            return ok;
        }

        /// <summary>
        /// A successful check also sets the shared ready flag, because the load does. The completed
        /// task only adapts the synchronous result to the async contract.
        /// </summary>
        public async Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId)
        {
            SingleResponse<bool> response;
            try
            {
                response = new SingleResponse<bool>(CarregarConfiguracaoInternal(subProviderId));
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                response = new SingleResponse<bool>(e);
            }
           
            return await Task.FromResult(response);
        }

        public SingleResponse<bool> InicializarServico(short? subProviderId)
        {
            SingleResponse<bool> response;

            try
            {
                // Counts as subscribed only for the Premium version with a non-null Assinatura.
                bool possuiAssinatura = Settings.VersaoConsumer.TipoVersao == Common.Versoes.TipoVersaoEnum.Premium &&
                                        Settings.Assinatura != null;
                bool ok = CarregarConfiguracaoInternal(subProviderId);

                // Configured and subscribed gives true; configured but not subscribed gives false
                // with this message; not configured gives a plain false.
                if (ok && !possuiAssinatura)
                {
                    response = new SingleResponse<bool>(false, "Somente assinatura premium pode ter serviço de logística configurado.");
                }
                else
                {
                    response = new SingleResponse<bool>(ok);
                }

                // Overwrites the shared flag, so a false result clears readiness that any instance
                // set earlier; an exception skips this line and keeps the old value.
                ready = response.Model;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<bool>(new Exception("Não foi possível inicializar o serviço de logística, reinicie o Consumer.", ex));
            }
            return response;
        }

        public async Task<ListResponse<EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            List<EventoModel> pedidosAdicionados = new List<EventoModel>();

            try
            {
                int qtdEventos = 0;
                int qtdIntegrados = 0;
                bool sucesso = true;

                // The config's Provider is cast to short? and used as the sub-provider. Without a
                // prior load, DeliveryHubConfigModel is null, and the resulting exception is
                // caught below and returned as a failed response.
                List<EventoModel> eventos = await BlocoDH.DeliveryHub.ReceberEventos((short)OrderOriginProvider.OpenDelivery,
                    (short?)DeliveryHubConfigModel.OpenDeliveryConfig.Provider);

                // Pedidos Adicionados
                if (eventos != null)
                {
                    qtdEventos = eventos.Count();
                    qtdIntegrados = eventos.Count();

                    // PreOrder counts as added here, so 3 OrderAdded events plus 1 PreOrder event
                    // return 4.
                    pedidosAdicionados = eventos.Where(p => p.Type == StatusOrderIntegration.OrderAdded || p.Type == StatusOrderIntegration.PreOrder).ToList();

                    // Unprocessed events fail the batch but are logged at info level. They still
                    // count in both totals.
                    foreach (var evento in eventos.Where(p => !p.Processed).ToList())
                    {
                        sucesso = false;
                        Logger?.WriteInfo($"ExternalId: {evento.ExternalOrderId} - Message: {evento.Message}");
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

        /// <summary>
        /// The hub's response is returned as is; only an exception thrown by the call becomes a new
        /// ExecutionResponse.
        /// </summary>
        public async Task<IExecutionResponse> VincularServicoLogisticaAsync(MerchantDto merchant)
        {
            try
            {
                var response = await BlocoDH.DeliveryHub.VincularServicoLogisticaAsync(OrderOriginProvider.OpenDelivery, merchant);
                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// The hub's response is returned as is; only an exception thrown by the call becomes a new
        /// ExecutionResponse.
        /// </summary>
        public async Task<IExecutionResponse> RemoverServicoLogisticaAsync(MerchantDto merchant)
        {
            try
            {
                var response = await BlocoDH.DeliveryHub.RemoverServicoLogisticaAsync(OrderOriginProvider.OpenDelivery, merchant);
                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Success starts false and becomes true once the hub call returns, even when the returned
        /// model is null. A null subProvider is passed through.
        /// </summary>
        internal async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(int codPedido, OpenDeliveryOriginProvider? subProvider = null)
        {
            var response = new SingleResponse<LiberacaoDeliveryModel>() {Success = false};
            try
            {
                response.Model = await BlocoDH.DeliveryHub.ObterLiberacaoDelivery(OrderOriginProvider.OpenDelivery, codPedido, subProvider);
                response.Success = true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The response is replaced, so the error response carries the exception instead of
                // the partly filled one.
                response = new SingleResponse<LiberacaoDeliveryModel>(ex);
            }
            return response;
        }

        /// <summary>
        /// Success becomes true only after the hub returns. An exception is logged and replaces the
        /// response.
        /// </summary>
        internal async Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregadorAsync(int codPedido, 
            int codUsuario, string cotacaoId, FormaPagamentoEntrega formaPagamento, OpenDeliveryOriginProvider? subProvider)
        {
            var response = new SingleResponse<RetornoSolicitacaoDeliveryModel>() { Success = false };
            try
            {
                // Arguments are passed by position: provider, order, user and payment form, then a
                // null, then the sub-provider.
                response.Model = await BlocoDH.DeliveryHub.SolicitarEntregador(
                        OrderOriginProvider.OpenDelivery,
                        codPedido,
                        codUsuario,
                        formaPagamento,
                        null,
                        subProvider);
                
                response.Success = true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<RetornoSolicitacaoDeliveryModel>(ex);
            }
            return response;
        }
    }
}
