/*
 * Registers and removes merchants with the order integration API for OpenDelivery. Both operations
 * first require that the settings for the merchant's provider and sub-provider hold a non-empty
 * client secret. They also require that the Consumer access token callback yields a non-empty
 * token. If either check fails, the method throws, and the exception is logged and rethrown. The
 * remote call's outcome is then read from its task: a faulted task is logged and becomes a false
 * ExecutionResponse, and anything else becomes true. Credential validation is passed straight
 * through to the auth service.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Service.OrderIntegrationHub;
using System;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery.Services
{
    public class OpenDeliveryMerchantService : BaseService, IOpenDeliveryMerchantService
    {
        private readonly ConsumerSettingsModel _consumerSettingsModel;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IOrderIntegrationApiService _orderIntegrationApiService;
        private readonly IOpenDeliveryAuthService _authService;

        public OpenDeliveryMerchantService(ILogger logger,
            ConsumerSettingsModel consumerSettings,
            IAppSettingsService appSettingsService,
            IOrderIntegrationApiService orderIntegrationApiService,
            IOpenDeliveryAuthService authService) : base(logger, "OpenDeliveryMerchantService")
        {
            _consumerSettingsModel = consumerSettings;
            _appSettingsService = appSettingsService;
            _orderIntegrationApiService = orderIntegrationApiService;
            _authService = authService;
        }

        public async Task<IExecutionResponse> ValidarCredenciaisAsync(OpenDeliveryConfig config)
        {
            // Pure delegation; this class adds no logging or checks here.
            return await _authService.ValidarCredenciaisAsync(config);
        }

        public async Task<ExecutionResponse> EnviarMerchantAsync(MerchantDto merchant)
        {
            try
            {
                // If Ler returns settings without an OpenDeliveryConfig, the dereference throws
                // and takes the same log-and-rethrow path.
                if (string.IsNullOrEmpty(_appSettingsService.Ler(merchant.ProviderID, merchant.SubProviderID)
                        .OpenDeliveryConfig.ClientSecret))
                {
                    throw new Exception("Configuração da OpenDelivery inválida.");
                }


                // When the settings model or the callback is null, the awaited expression is null,
                // and awaiting it throws; the catch below also logs and rethrows that.
                if (string.IsNullOrEmpty(await _consumerSettingsModel?.GetAccessTokenCallback?.Invoke()))
                {
                    throw new Exception("Não foi possível obter o token do Consumer.");
                }

                // The call is waited on until it completes, so any failure it ends with is seen
                // and logged by the check below.
                var response = _orderIntegrationApiService.SaveMerchantAsync(merchant);

                if (response != null)
                {
                    // WhenAny never rethrows the task's failure, so the faulted state is read from
                    // response.Exception next instead of escaping as an exception.
                    await Task.WhenAny(response);
                }

                // Exception is an AggregateException wrapping the failure; a null task or a
                // cancelled one has no Exception and reaches the success result.
                if (response?.Exception != null)
                {
                    _logger?.WriteException(response.Exception);
                    return new ExecutionResponse(false);
                }

                return new ExecutionResponse(true);
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);

                // Rethrowing with throw alone keeps the original stack trace after logging.
                throw;
            }
        }

        public async Task<ExecutionResponse> RemoverMerchantAsync(MerchantDto merchant)
        {
            try
            {
                if (string.IsNullOrEmpty(_appSettingsService.Ler(merchant.ProviderID, merchant.SubProviderID)
                       .OpenDeliveryConfig.ClientSecret))
                {
                    throw new Exception("Configuração da OpenDelivery inválida.");
                }


                if (string.IsNullOrEmpty(await _consumerSettingsModel?.GetAccessTokenCallback?.Invoke()))
                {
                    throw new Exception("Não foi possível obter o token do Consumer.");
                }

                // As with registration, the call is waited on until it completes and any exception
                // it ends with is logged and changes the outcome.
                var response = _orderIntegrationApiService.RemoveMerchantAsync(merchant);

                // Same null handling as registration: when no task is returned, nothing is awaited
                // and the result is success.
                if (response != null)
                {
                    await Task.WhenAny(response);
                }

                if (response?.Exception != null)
                {
                    _logger?.WriteException(response.Exception);
                    return new ExecutionResponse(false);
                }
                return new ExecutionResponse(true);
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);

                throw;
            }
        }
    }
}
