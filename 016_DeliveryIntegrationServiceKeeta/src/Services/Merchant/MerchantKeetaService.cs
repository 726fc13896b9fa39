/*
 * Queries the stores authorized for the configured Keeta account and sends a merchant onboarding
 * request, turning each raw SendResult into a SingleResponse. Both methods follow the same path:
 * read the provider settings, get an access token from IAuthKeetaService, call
 * IApiKeetaMerchantService and log its CurlContent. The body is then classified as a code/message
 * error, the expected model or an UnsuccessResponse. Failures inside the try come back as a
 * SingleResponse with success false; RuleValidationException messages reach the caller, and other
 * exceptions are replaced by a fixed message.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using DeliveryIntegration.Service.Keeta.Services.Merchant.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using ILogger = Consumer.CommonObjects.Logging.ILogger;

namespace DeliveryIntegration.Service.Keeta.Services.Merchant
{
    public class MerchantKeetaService : KeetaBaseService, IMerchantKeetaService
    {
        private readonly ConsumerSettingsModel? _consumerSettingsModel;
        private readonly IKeetaServiceSettings _settings;
        private readonly IAppSettingsService _appSettingsService;
        /// <summary>
        /// Supplies the access token, which is requested before every API call in this class.
        /// </summary>
        private readonly IAuthKeetaService _authService;
        private readonly IApiKeetaMerchantService _apiMerchantService;

        #region Constructors

        public MerchantKeetaService(
            ILogger? logger,
            ConsumerSettingsModel? consumerSettingsModel,
            IKeetaServiceSettings settings,
            IAppSettingsService appSettingsService,
            IAuthKeetaService authService,
            IApiKeetaMerchantService apiMerchantService) : base(logger)
        {
            _consumerSettingsModel = consumerSettingsModel;
            _settings = settings;
            _appSettingsService = appSettingsService;
            _authService = authService;
            _apiMerchantService = apiMerchantService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// On failure the result carries only a message; the model is set only on the success path.
        /// </summary>
        public async Task<SingleResponse<MerchantStoreList>> GetAuthorizedStoresAsync()
        {
            SendResult? resp = default;
            MerchantStoreList? model = default;
            UnsuccessResponse? unsuccess = default;

            // Obtém as configs
            var settings = _appSettingsService.Ler(ProviderId);
            var keetaConfig = settings.KeetaConfig;

            // The settings read above sits outside this try, so an exception there propagates to
            // the caller instead of becoming a failed response.
            try
            {
                // ThrowWhenFalse turns an unsuccessful token response into an exception, so the
                // merchant API is not called without a token.
                var tokenResponse = await _authService.GetAccessTokenAsync(false);
                tokenResponse.ThrowWhenFalse();

                var token = tokenResponse.Model;

                // With no Keeta config, keetaConfig! throws NullReferenceException here, and the
                // general catch turns it into the fixed error message.
                resp = await _apiMerchantService.GetAuthorizedMerchantStoresAsync(token, keetaConfig!.AuthorizationId);
                // Logged before any check, so the request trace is written even when the response
                // turns out to be null.
                _logger?.WriteInfo(_apiMerchantService.CurlContent);

                if (resp == default) throw new RuleValidationException("Não foi possível obter uma resposta válida.");
                if (resp.Content == default) throw new RuleValidationException("Conteúdo da resposta inválido.");

                var code = resp.StatusCode;
                // Only 200 can lead to a model; any other code goes straight to UnsuccessResponse
                // parsing.
                if (code == 200)
                {
                    // This is a plain case-sensitive substring test on the raw body, so any 200
                    // body containing both words anywhere is read as CodeMessage.
                    var errorCharacteristics = new[] { "code", "message" };
                    if (resp.Content.Contains(errorCharacteristics[0]) && resp.Content.Contains(errorCharacteristics[1]))
                    {
                        var codeMsg = System.Text.Json.JsonSerializer.Deserialize<CodeMessage>(resp.Content);
                        unsuccess = new UnsuccessResponse() { Status = codeMsg!.Code, Title = codeMsg.Message };
                    }
                    else
                    {
                        // A JsonException, for example an id that does not fit a long, is
                        // swallowed so the fallback below can try UnsuccessResponse. Any JSON
                        // object, even {}, yields a non-null model.
                        try
                        {
                            model = System.Text.Json.JsonSerializer.Deserialize<MerchantStoreList>(resp.Content);
                        }
                        catch (System.Text.Json.JsonException) { }
                    }

                    // Reached when the list parse failed or returned null for a literal null body.
                    // If this fallback also throws, the general catch logs the raw body.
                    if (model == default && unsuccess == default)
                    {
                        unsuccess = System.Text.Json.JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
                    }
                }
                else
                {
                    unsuccess = System.Text.Json.JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
                }

                // The checks run in a fixed order: a parsed error wins, then resp.Success false,
                // then a missing model. A Title of "invalid" with Status 1001 gives "invalid
                // (1001)".
                if (unsuccess != default) throw new RuleValidationException($"{unsuccess.Title} ({unsuccess.Status})");
                if (resp.Success is false) throw new RuleValidationException("Não foi possível acessar o resultado.");
                if (model == default) throw new RuleValidationException("Não foi obter o retorno.");

                return new SingleResponse<MerchantStoreList>(model!);
            }
            catch (RuleValidationException ex)
            {
                // The rule message is passed to the caller unchanged.
                _logger?.WriteException(ex);

                return new SingleResponse<MerchantStoreList>(false, ex.Message);
            }
            catch (Exception ex)
            {
                // Other exceptions, including deserialization errors outside the inner try, keep
                // their detail only in the log, together with the raw body when a response was
                // received.
                _logger?.WriteException(ex);
                _logger?.WriteInfo(resp?.Content!);

                return new SingleResponse<MerchantStoreList>(false, "Ocorreu um erro ao executar a operação.");
            }
        }

        /// <summary>
        /// Mirrors GetAuthorizedStoresAsync, except that 201 also counts as success and a missing
        /// Keeta config does not throw while the request is built.
        /// </summary>
        public async Task<SingleResponse<MerchantOnboarding>> PutMerchantOnboardingAsync()
        {
            SendResult? resp = null;
            MerchantOnboarding? model = null;
            UnsuccessResponse? unsuccess = null;

            // Obtém as configs
            var settings = _appSettingsService.Ler(ProviderId);
            var keetaConfig = settings.KeetaConfig;

            try
            {
                var tokenResponse = await _authService.GetAccessTokenAsync(false);
                tokenResponse.ThrowWhenFalse();

                var token = tokenResponse.Model;

                // keetaMerchantId falls back to 0 when the config or its MerchantId is null, and
                // apiKey comes from IKeetaServiceSettings.AppId.
                var request = new MerchantOnboarding()
                {
                    merchantURL = new MerchantUrl()
                    {
                        baseURL = "",
                        apiKey = _settings.AppId
                    },
                    ordersWebhookURL = "",
                    keetaMerchantId = keetaConfig?.MerchantId?.ToInt32() ?? 0,
                };

                // A null config passes a null merchant ID to the API, because the ! has no effect
                // at run time.
                resp = await _apiMerchantService.PutMerchantOnboardingAsync(token, keetaConfig?.MerchantId!, request);
                _logger?.WriteInfo(_apiMerchantService.CurlContent);

                if (resp == default) throw new RuleValidationException("Não foi possível obter uma resposta válida.");
                if (resp.Content == default) throw new RuleValidationException("Conteúdo da resposta inválido.");

                var code = resp.StatusCode;
                // Both 200 and 201 go through the error test and the model parse; other codes are
                // read as UnsuccessResponse.
                if (code is 200 or 201)
                {
                    var errorCharacteristics = new[] { "code", "message" };
                    if (resp.Content.Contains(errorCharacteristics[0]) && resp.Content.Contains(errorCharacteristics[1]))
                    {
                        var codeMsg = System.Text.Json.JsonSerializer.Deserialize<CodeMessage>(resp.Content);
                        unsuccess = new UnsuccessResponse() { Status = codeMsg!.Code, Title = codeMsg.Message };
                    }
                    else
                    {
                        try
                        {
                            // Default options are used, so the lowercase property names of
                            // MerchantOnboarding must match the reply's JSON names exactly.
                            model = System.Text.Json.JsonSerializer.Deserialize<MerchantOnboarding>(resp.Content);
                        }
                        catch (System.Text.Json.JsonException) { }
                    }

                    if (model == default && unsuccess == default)
                    {
                        unsuccess = System.Text.Json.JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
                    }
                }
                else
                {
                    unsuccess = System.Text.Json.JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
                }

                if (unsuccess != default) throw new RuleValidationException($"{unsuccess.Title} ({unsuccess.Status})");
                if (resp.Success is false) throw new RuleValidationException("Não foi possível acessar o resultado.");
                if (model == default) throw new RuleValidationException("Não foi obter o retorno.");

                return new SingleResponse<MerchantOnboarding>(model!);
            }
            catch (RuleValidationException ex)
            {
                _logger?.WriteException(ex);

                return new SingleResponse<MerchantOnboarding>(false, ex.Message);
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                _logger?.WriteInfo(resp?.Content!);

                return new SingleResponse<MerchantOnboarding>(false, "Ocorreu um erro ao executar a operação.");
            }
        }
        #endregion
    }
}
