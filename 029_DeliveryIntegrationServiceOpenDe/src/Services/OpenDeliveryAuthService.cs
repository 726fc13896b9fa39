/*
 * Obtains and caches access tokens for Open Delivery logistics providers, and checks credentials
 * on request. GetTokenAsync reuses the token stored in the passed configuration until it expires,
 * then asks IOpenDeliveryAuthApi for a new one and writes the configuration back through
 * IAppSettingsService. ValidarCredenciaisAsync sends the same token request under a time limit and
 * does not store the result. It turns every outcome, including exceptions, into an
 * ExecutionResponse with an operator message. Both paths first run ValidarConfiguracao, so later
 * steps can read Provider.Value, ClientId and ClientSecret without checking again.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using DeliveryIntegration.Service.OpenDelivery.Models.Response;
using DeliveryIntegration.Service.OpenDelivery.Utils;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery.Services
{
    public class OpenDeliveryAuthService : BaseService, IOpenDeliveryAuthService
    {
        /// <summary>
        /// Seconds before the credential check's cancellation token fires; the timeout message
        /// shown to the operator quotes the same value.
        /// </summary>
        private const int TIMEOUT_VALIDACAO_SEGUNDOS = 20;
        // Tamanho máximo do conteúdo da resposta que aparece nos logs.
        private const int TAMANHO_CONTEUDO_LOG = 200;

        private readonly IAppSettingsService _appSettingsService;
        private readonly IOpenDeliveryAuthApi _authApi;

        public OpenDeliveryAuthService(ILogger logger,
                                       IAppSettingsService appSettingsService,
                                       IOpenDeliveryAuthApi authApi) : base(logger, nameof(OpenDeliveryAuthService))
        {
            _appSettingsService = appSettingsService;
            _authApi = authApi;
        }

        /// <summary>
        /// Returns a cached token while TokenExpiresIn is later than the current UTC time, and a
        /// null expiry always forces a request. On refresh it changes the passed object itself: an
        /// expires_in of 3600 sets the expiry one hour after the response is read. Failures are
        /// logged and rethrown, unlike in the credential check.
        /// </summary>
        public async Task<string> GetTokenAsync(OpenDeliveryConfig openDeliveryConfig)
        {
            try
            {
                ValidarConfiguracao(openDeliveryConfig);

                if (openDeliveryConfig.TokenExpiresIn.HasValue &&
                    openDeliveryConfig.TokenExpiresIn > DateTime.UtcNow)
                    return openDeliveryConfig.AuthToken;

                _logger?.WriteInfo($"Atualizando o token da Open Delivery [{openDeliveryConfig.Provider}]", logContext: _logContext);

                // Unlike the credential check, this request has no time limit of its own.
                var response = await EnviarRequisicaoTokenAsync(openDeliveryConfig, CancellationToken.None);
                var responseToken = response.Content.DeserializeToObject<AuthResponse>(true);

                // A failed status or a body that deserializes to null both throw with the status
                // code and raw body, and the catch below logs and rethrows that exception.
                if (!response.Success || responseToken is null)
                    throw new Exception($"Erro ao obter o token da Open Delivery [{openDeliveryConfig.Provider}]. StatusCode: {response.StatusCode}. Message: {response.Content}");

                openDeliveryConfig.AuthToken = responseToken?.access_token;
                openDeliveryConfig.TokenExpiresIn = DateTime.UtcNow.AddSeconds(responseToken.expires_in);
                // The config object is updated before the save, so if SaveConfig throws because no
                // stored record exists, the caller's object already holds the new token.
                SaveConfig(openDeliveryConfig);

                _logger?.WriteInfo($"Token da Open Delivery [{openDeliveryConfig.Provider}] atualizado com sucesso.", logContext: _logContext);
                return openDeliveryConfig.AuthToken;
            }
            catch (Exception er)
            {
                _logger?.WriteException(er, memberName: nameof(GetTokenAsync));
                throw;
            }
        }

        /// <summary>
        /// Never throws: each exception type maps to its own failure message. ArgumentNullException
        /// derives from ArgumentException, so a null config is reported as an incomplete
        /// configuration rather than as a generic error.
        /// </summary>
        public async Task<IExecutionResponse> ValidarCredenciaisAsync(OpenDeliveryConfig openDeliveryConfig)
        {
            try
            {
                ValidarConfiguracao(openDeliveryConfig);

                // Rejects providers that have no known base address before any network call.
                // Provider.Value cannot fail here because ValidarConfiguracao already required a
                // value.
                if (!OpenDeliveryHelper.ProviderSuportado(openDeliveryConfig.Provider.Value))
                    return new ExecutionResponse(false, "Provedor de logística não suportado nesta versão do Consumer.");

                _logger?.WriteInfo($"Validando as credenciais da Open Delivery [{openDeliveryConfig.Provider}]", logContext: _logContext);

                SendResult response;
                // The token source is disposed once the awaited request finishes; its token fires
                // if the request is still running after TIMEOUT_VALIDACAO_SEGUNDOS.
                using (var cancelamento = new CancellationTokenSource(TimeSpan.FromSeconds(TIMEOUT_VALIDACAO_SEGUNDOS)))
                    response = await EnviarRequisicaoTokenAsync(openDeliveryConfig, cancelamento.Token);

                // A success status alone is not enough. If the body is unreadable or has a blank
                // access_token, the flow falls through to MontarMensagemFalha, which reports the
                // missing token.
                if (response.Success && !string.IsNullOrWhiteSpace(LerTokenDaResposta(response)))
                    return new ExecutionResponse(true, "Credenciais validadas com sucesso.");

                _logger?.WriteInfo($"Credenciais da Open Delivery [{openDeliveryConfig.Provider}] recusadas. StatusCode: {response.StatusCode}.", logContext: _logContext);
                return new ExecutionResponse(false, MontarMensagemFalha(response));
            }
            catch (ArgumentException argumentException)
            {
                _logger?.WriteException(argumentException, memberName: nameof(ValidarCredenciaisAsync));
                return new ExecutionResponse(false, "Configuração da integração incompleta. Informe o identificador e a chave do provedor.");
            }
            catch (OperationCanceledException)
            {
                // A timeout is treated as an expected outcome, so it is not logged as an
                // exception.
                return new ExecutionResponse(false, $"O provedor não respondeu no tempo esperado ({TIMEOUT_VALIDACAO_SEGUNDOS} segundos). Verifique sua internet e tente novamente.");
            }
            catch (HttpRequestException requestException)
            {
                _logger?.WriteException(requestException, memberName: nameof(ValidarCredenciaisAsync));
                return new ExecutionResponse(false, "Não foi possível contatar o provedor. Verifique sua conexão com a internet.");
            }
            catch (Exception er)
            {
                _logger?.WriteException(er, memberName: nameof(ValidarCredenciaisAsync));
                return new ExecutionResponse(false, "Não foi possível validar as credenciais no provedor.");
            }
        }

        /// <summary>
        /// When no settings exist for the sub-provider, this returns an empty OpenDeliveryConfig,
        /// which ValidarConfiguracao later rejects because Provider has no value.
        /// </summary>
        public OpenDeliveryConfig GetConfig(short subProviderId)
        {
            var appSettings = _appSettingsService.Ler(providerId, subProviderId);
            return appSettings?.OpenDeliveryConfig ?? new OpenDeliveryConfig();
        }

        /// <summary>
        /// Checks in order: null config, then Provider, then ClientId, then ClientSecret. The first
        /// missing item throws, and whitespace-only strings count as missing.
        /// </summary>
        private static void ValidarConfiguracao(OpenDeliveryConfig openDeliveryConfig)
        {
            if (openDeliveryConfig is null)
                throw new ArgumentNullException(nameof(openDeliveryConfig), "A configuração OpenDeliveryConfig não pode ser nula.");
            if (!openDeliveryConfig.Provider.HasValue)
                throw new ArgumentException("O Provider não foi informado na configuração.");
            if (string.IsNullOrWhiteSpace(openDeliveryConfig.ClientId))
                throw new ArgumentException("O ClientId não foi informado na configuração.");
            if (string.IsNullOrWhiteSpace(openDeliveryConfig.ClientSecret))
                throw new ArgumentException("O ClientSecret não foi informado na configuração.");
        }

        private async Task<SendResult> EnviarRequisicaoTokenAsync(OpenDeliveryConfig openDeliveryConfig, CancellationToken cancellationToken)
        {
            return await _authApi.GetTokenAsync(openDeliveryConfig.Provider.Value,
                                                openDeliveryConfig.ClientId,
                                                openDeliveryConfig.ClientSecret,
                                                cancellationToken);
        }

        /// <summary>
        /// Lê o token de acesso do corpo da resposta, com tolerância a contrato inesperado.
        /// </summary>
        private string LerTokenDaResposta(SendResult response)
        {
            // Deserialization errors are caught here, so a malformed body becomes a
            // refused-credentials result instead of reaching the generic catch in
            // ValidarCredenciaisAsync.
            try
            {
                var responseToken = response.Content.DeserializeToObject<AuthResponse>(true);
                return responseToken?.access_token;
            }
            catch (Exception er)
            {
                _logger?.WriteException(er, memberName: nameof(LerTokenDaResposta));
                _logger?.WriteInfo($"Resposta de token da Open Delivery fora do contrato. StatusCode: {response.StatusCode}. Conteúdo: {ResumirConteudo(response.Content)}", logContext: _logContext);
                return null;
            }
        }

        /// <summary>
        /// A 250-character body is logged as its first 200 characters followed by an ellipsis; a
        /// null or empty body becomes a placeholder.
        /// </summary>
        private static string ResumirConteudo(string conteudo)
        {
            if (string.IsNullOrEmpty(conteudo))
                return "(vazio)";
            if (conteudo.Length > TAMANHO_CONTEUDO_LOG)
                return conteudo.Substring(0, TAMANHO_CONTEUDO_LOG) + "...";
            return conteudo;
        }

        /// <summary>
        /// Converte o retorno do provedor em mensagem em português para o operador.
        /// </summary>
        private static string MontarMensagemFalha(SendResult response)
        {
            // This is reached with a success status only when no token could be read, because
            // ValidarCredenciaisAsync returns early when both conditions hold.
            if (response.Success)
            {
                return "O provedor respondeu sem token de acesso. Verifique as credenciais junto ao provedor.";
            }

            // 400, 401 and 403 mean refused credentials. 404 and 405 mean authentication is not
            // answered. 408, 429 and any code from 500 up mean the provider is unavailable. Any
            // other code, such as 418, is echoed in the message.
            switch (response.StatusCode)
            {
                case 400:
                case 401:
                case 403:
                    return "Credenciais recusadas pelo provedor. Confira o identificador e a chave e tente novamente.";
                case 404:
                case 405:
                    return "O provedor não respondeu à autenticação Open Delivery. Verifique com o provedor se a integração está habilitada.";
                case 408:
                case 429:
                    return "O provedor está indisponível no momento. Tente novamente em alguns minutos.";
                default:
                    if (response.StatusCode >= 500)
                        return "O provedor está indisponível no momento. Tente novamente em alguns minutos.";
                    return $"Não foi possível validar as credenciais no provedor. Retorno: {response.StatusCode}.";
            }
        }

        /// <summary>
        /// Looks up the stored settings by providerId and by the config's Provider cast to short,
        /// then replaces their OpenDeliveryConfig with the passed object and saves. A missing
        /// record throws, and GetTokenAsync logs and rethrows that exception.
        /// </summary>
        private void SaveConfig(OpenDeliveryConfig config)
        {
            var appSettings = _appSettingsService.Ler(providerId, (short)config.Provider.Value);

            if (appSettings is null)
                throw new Exception($"Configurações não encontradas para {nameof(providerId)}={providerId}");

            appSettings.OpenDeliveryConfig = config;

            _appSettingsService.SalvarConfig(providerId, appSettings);
        }
    }
}
