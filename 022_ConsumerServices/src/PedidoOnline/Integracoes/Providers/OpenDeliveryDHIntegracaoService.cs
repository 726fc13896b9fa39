/*
 * Connects the consumer's online orders to the OpenDelivery logistics provider through the
 * delivery hub held in BlocoDH. Loading the configuration fills DeliveryHubConfigModel and
 * apiConfig and sets the shared ready flag, which InicializarServico may then override according
 * to the subscription tier. The queue check reads the provider from DeliveryHubConfigModel, so a
 * configuration load has to run before it. The remaining operations pass their arguments to
 * BlocoDH.DeliveryHub with OrderOriginProvider.OpenDelivery fixed. Apart from Inicializar, each
 * operation catches exceptions, logs them and returns them inside a response object instead of
 * throwing.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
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
    public class OpenDeliveryDHIntegracaoService : ServiceContext, IIntegracaoService<EventoModel>
    {
        /// <summary>
        /// Held per instance and overwritten by each configuration load, so the last call to
        /// CarregarConfiguracaoInternal or InicializarServico decides Ready for this instance.
        /// </summary>
        private bool ready;
        #region Propriedades
        /// <summary>
        /// Replaced on every configuration load; it is null when the hub returns no model or no
        /// OpenDeliveryConfig.
        /// </summary>
        private OpenDeliveryConfig apiConfig { get; set; }
        public PedidoOnlineSettings Settings { get; set; }
        public BlocoDH BlocoDH { get; set; }
        public bool Ready => ready;
        /// <summary>
        /// Falls back to "OpenDelivery" whenever the loaded model, its config or its Provider is
        /// null.
        /// </summary>
        public string ProviderName => DeliveryHubConfigModel?.OpenDeliveryConfig?.Provider?.ToString() ?? "OpenDelivery";
        public AppSettingsModel DeliveryHubConfigModel { get; private set; }

        /// <summary>
        /// Runs the base initialization first, then loads the configuration; the load's bool result
        /// is discarded, so a failed load shows only through Ready and the loaded properties.
        /// </summary>
        public void Inicializar(short? subProviderId)
        {
            base.Inicializar();
            CarregarConfiguracaoInternal(subProviderId);
        }

        #endregion

        private bool CarregarConfiguracaoInternal(short? subProviderId)
        {
            var sucesso = false;

            // The enum is cast to byte for the lookup, and the result overwrites whatever a
            // previous load stored.
            DeliveryHubConfigModel = BlocoDH.DeliveryHubData.Ler((byte)DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.OpenDelivery, subProviderId);

            apiConfig = DeliveryHubConfigModel?.OpenDeliveryConfig;

            // With no sub-provider, only whether any logistics provider is active matters: the
            // method reports success even when none is, and Ready follows the list. For example,
            // an empty list returns true with Ready false.
            if (subProviderId == null)
            {
                // Model is read directly from the response, and each entry is cast to short before
                // counting.
                var providersAtivos = BlocoDH.DeliveryHubData.ListarProvidersLogisticaAtivos((byte)DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.OpenDelivery).Model.Select(x => (short)x).ToList();
                sucesso = true;
                ready = providersAtivos != null && providersAtivos.Count() > 0;
            }
            else
            {
                // Both ClientSecret and ClientId must be non-empty. These early returns leave
                // ready at whatever value an earlier load or initialization set.
                if (string.IsNullOrEmpty(apiConfig?.ClientSecret))
                    return false;
                if (string.IsNullOrEmpty(apiConfig?.ClientId))
                    return false;
                sucesso = true;
                ready = true;
            }

            return sucesso;
        }

        public async Task<SingleResponse<bool>> VerificarConfiguracaoAsync(short? subProviderId)
        {
            try
            {
                // The work is synchronous and wrapped in a completed task; it also reloads the
                // configuration and can change Ready as a side effect.
                return await Task.FromResult(new SingleResponse<bool>(CarregarConfiguracaoInternal(subProviderId)));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return await Task.FromResult(new SingleResponse<bool>(ex));
            }
        }

        public SingleResponse<bool> InicializarServico(short? subProviderId)
        {
            try
            {
                // Counts as a full subscription only when the version is Premium and an Assinatura
                // object is present.
                var assinaturaPlena = Settings.VersaoConsumer.TipoVersao == Common.Versoes.TipoVersaoEnum.Premium && Settings.Assinatura != null;
                var configurado = CarregarConfiguracaoInternal(subProviderId);

                SingleResponse<bool> response;

                // Outcomes: configured and not premium gives false with the warning message; not
                // configured gives false; configured and premium gives true.
                if (configurado && !assinaturaPlena)
                {
                    response = new SingleResponse<bool>(false, "Somente assinatura premium pode ter serviço de logística configurado.");
                }
                else
                {
                    response = new SingleResponse<bool>(configurado);
                }

                // Overrides the ready value set during loading, so a non-premium store ends up not
                // ready even with valid credentials.
                ready = response.Model;

                return response;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // The original exception is kept as the inner exception under a user-facing
                // message.
                return new SingleResponse<bool>(new Exception("Não foi possível inicializar o serviço de logística, reinicie o Consumer.", ex));
            }
        }

        public async Task<ListResponse<EventoModel>> ChecarEProcessarFilaPedidosAsync()
        {
            var eventosPedido = new List<EventoModel>();

            try
            {
                var quantidadeTotalEventos = 0;
                var quantidadeEventosRegistrar = 0;

                // A null result from the hub becomes an empty list. If no configuration was
                // loaded, DeliveryHubConfigModel is null here and the exception is caught below.
                var listaEventos = (await this.BlocoDH.DeliveryHub.ReceberEventos((short)DeliveryIntegration.Domain.Enumerators.OrderOriginProvider.OpenDelivery, (short?)DeliveryHubConfigModel.OpenDeliveryConfig.Provider)) ?? new List<EventoModel>();

                // Both counters take the size of the full event list, so the message's first and
                // third values are equal.
                quantidadeTotalEventos = listaEventos.Count();
                quantidadeEventosRegistrar = listaEventos.Count();
                // Only registration events, whether registered by the integration or by the store,
                // are returned to the caller.
                eventosPedido = listaEventos.Where(p => p.Type == StatusOrderIntegration.Registrar || p.Type == StatusOrderIntegration.RegistrarPelaLoja).ToList();

                var processados = true;

                // Any unprocessed event is logged and makes the response unsuccessful, but the
                // registration events are still returned. For example, three events with one
                // unprocessed give Success false with the filtered list attached.
                foreach (var evento in listaEventos.Where(p => !p.Processed).ToList())
                {
                    processados = false;

                    this.Logger?.WriteError($"ExternalId: {evento.ExternalOrderId} - Message: {evento.Message}");
                }

                // Filled with the total count, the number of registration events and the total
                // again.
                var message = String.Format(Consumer.Resources.Services.PedidoOnlineRes.EventosPedidosAdicionadosIntegrados, quantidadeTotalEventos, eventosPedido.Count, quantidadeEventosRegistrar);

                return new ListResponse<EventoModel>(processados, message, eventosPedido);
            }
            catch (Exception ex)
            {
                this.Logger?.WriteException(ex);
                return new ListResponse<EventoModel>(ex);
            }
        }

        /// <summary>
        /// Permite ao lojista incluir o integrador nas entregas dele, e realizar autenticação para determinado merchant.
        /// </summary>
        /// <param name="merchant">Informações sobre o pedido de requisição da logística.</param>
        /// <returns></returns>
        public async Task<IExecutionResponse> VincularServicoLogisticaAsync(MerchantDto merchant)
        {
            try
            {
                // Linking is done entirely by the hub; this method only fixes the provider and
                // turns exceptions into a failed ExecutionResponse.
                return await this.BlocoDH.DeliveryHub.VincularServicoLogisticaAsync(OrderOriginProvider.OpenDelivery, merchant);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Permite ao lojista incluir o integrador nas entregas dele, e realizar autenticação para determinado merchant para o usuário_master.
        /// </summary>
        /// <param name="config">Informações sobre o pedido de requisição da logística.</param>
        /// <returns></returns>
        public async Task<IExecutionResponse> ValidarCredenciaisServicoLogisticaAsync(OpenDeliveryConfig config)
        {
            try
            {
                // Checks the given credentials against the hub for OpenDelivery without storing
                // them in apiConfig.
                return await this.BlocoDH.DeliveryHub.ValidarCredenciaisServicoLogisticaAsync(OrderOriginProvider.OpenDelivery, config);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Permite ao lojista remover o integrador para o jeito antigo de entregas dele.
        /// </summary>
        /// <param name="merchant">Informações sobre o pedido de requisição da logística.</param>
        /// <returns></returns>
        public async Task<IExecutionResponse> RemoverServicoLogisticaAsync(MerchantDto merchant)
        {
            try
            {
                // Unlinking mirrors VincularServicoLogisticaAsync, with the same fixed provider
                // and the same exception handling.
                return await this.BlocoDH.DeliveryHub.RemoverServicoLogisticaAsync(OrderOriginProvider.OpenDelivery, merchant);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Consulta se o Open Delivery via DH pode receber o pedido codPedido para entrega
        /// </summary>
        /// <param name="codPedido">Código que identifica o pedido no sistema</param>
        /// <returns>Response com informação se pode ou não receber o pedido para entrega.</returns>
        internal async Task<SingleResponse<LiberacaoDeliveryModel>> ObterLiberacaoDeliveryAsync(int codPedido, OpenDeliveryOriginProvider? subProvider = null)
        {
            // Success stays false unless the hub call returns, and is set to true only after Model
            // is assigned.
            var response = new SingleResponse<LiberacaoDeliveryModel>
            {
                Success = false
            };

            try
            {
                response.Model = await this.BlocoDH.DeliveryHub.ObterLiberacaoDelivery(OrderOriginProvider.OpenDelivery, codPedido, subProvider);
                response.Success = true;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // Replaces the whole response, so any partially set Model is dropped and the
                // exception carries the failure.
                response = new SingleResponse<LiberacaoDeliveryModel>(ex);
            }

            return response;
        }

        /// <summary>
        /// Solicita um entregador externo para levar o pedido codPedido
        /// </summary>
        /// <param name="codPedido">Código que identifica o pedido no sistema</param>
        /// <param name="codUsuario">Código que identifica o usuário que fez a solicitação de envio do pedido</param>
        /// <returns></returns>
        internal async Task<SingleResponse<RetornoSolicitacaoDeliveryModel>> SolicitarEntregadorAsync(int codPedido, int codUsuario, string cotacaoId, FormaPagamentoEntrega formaPagamento, OpenDeliveryOriginProvider? subProvider)
        {
            var response = new SingleResponse<RetornoSolicitacaoDeliveryModel>
            {
                Success = false
            };

            try
            {
                // Uses the same success pattern as ObterLiberacaoDeliveryAsync and passes the
                // optional sub-provider on to the hub unchanged.
                response.Model = await this.BlocoDH.DeliveryHub.SolicitarEntregador(OrderOriginProvider.OpenDelivery, codPedido, codUsuario, formaPagamento, null, subProvider);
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
