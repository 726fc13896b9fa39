/*
 * Fetches application info from the provider. A TokenConsumer obtains a token, the API consumer
 * service is called with it, and the model becomes a successful SingleResponse. Exceptions raised
 * inside the try become unsuccessful responses instead of propagating.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.Consumer;
using DeliveryIntegration.Service.Consumer.Interfaces;
using System;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta.Services.Provider;

public class ProviderKeetaService : KeetaBaseService, IProviderKeetaService
{
    private readonly ConsumerSettingsModel _consumerSettingsModel;
    private readonly IKeetaApiConsumerService _apiConsumerService;

    public ProviderKeetaService(ILogger logger, ConsumerSettingsModel consumerSettingsModel, IKeetaApiConsumerService apiConsumerService) : base(logger)
    {
        this._consumerSettingsModel = consumerSettingsModel;
        this._apiConsumerService = apiConsumerService;
    }

    public async Task<SingleResponse<string>> GetAppInfoAsync()
    {
        SendResult resp = null;
        try
        {
            // A new TokenConsumer is built on every call from the injected logger and settings.
            var iFood = new TokenConsumer(_logger, _consumerSettingsModel);
            var token = await iFood.ObterTokenAsync();

            var response = await this._apiConsumerService.GetAppInfoAsync(token);

            response.ThrowWhenFalse(); // Converte o response em uma exception, caso a propriedade Sucesso retorne false.

            // A successful response with no model is treated as a rule violation and lands in the
            // RuleValidationException handler below.
            if (response.Model == null)
                throw new RuleValidationException("Não foi possível determinar o conteúdo.");

            return new SingleResponse<string>(response.Model);
        }
        catch (ResponseException ex)
        {
            // The failed response is logged and then converted into the SingleResponse returned to
            // the caller.
            _logger?.WriteResponse(ex.Response);

            return ex.Response.ToSingleResponse<string>();
        }
        catch (RuleValidationException ex)
        {
            _logger?.WriteException(ex);

            // Rule violations pass their own message to the caller.
            return new SingleResponse<string>(false, ex.Message);
        }
        catch (Exception ex)
        {
            _logger?.WriteException(ex);
            _logger?.WriteInfo(resp?.Content);

            // Unexpected errors return a fixed message, and the exception details go only to the
            // log.
            return new SingleResponse<string>(false, "Ocorreu um erro ao executar a operação.");
        }
    }
}
