/*
 * Manages Keeta OAuth for one provider: it builds the merchant authorization URL, stores the
 * authorization code taken from the callback URL, and turns that code into an access token cached
 * in the provider's app settings. GetAccessTokenAsync reuses the stored token while it is fresh.
 * Otherwise it tries the refresh token, then the authorization code, and saves whatever new token
 * it gets. SaveAuthorizationData must run before any token can be issued, since
 * GetAccessTokenAsync refuses to work without a stored code. Guards and records around renewal
 * attempts all go through one ControleRenovacaoToken owned by the service.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Web;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using DeliveryIntegration.Service.Consumer;
using DeliveryIntegration.Service.Consumer.Interfaces;
using DeliveryIntegration.Service.Consumer.Models.Keeta.Auth;
using DeliveryIntegration.Service.Keeta.Services.Authorization.Models;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Responses;
using System.Text.Json;
using Consumer.Utils.Extensions.Logging;

namespace DeliveryIntegration.Service.Keeta.Services.Authorization;

public class AuthKeetaService : KeetaBaseService, IAuthKeetaService, IAuthenticationService
{
    /// <summary>
    /// Names the provider for the renewal control and selects which IntegrationApiException
    /// instances GetAccessTokenAsync passes back unchanged.
    /// </summary>
    private const string NomeProvider = "Keeta";
    private readonly ConsumerSettingsModel _consumerSettingsModel;
    private readonly IAppSettingsService _appSettingsService;
    private readonly IKeetaApiConsumerService _apiConsumerService;
    private readonly IApiKeetaAuthService _apiAuthService;
    private readonly ControleRenovacaoToken _controleRenovacao;

    public AuthKeetaService(
        ILogger logger,
        ConsumerSettingsModel consumerSettingsModel,
        IAppSettingsService appSettingsService,
        IKeetaApiConsumerService apiConsumerService,
        IApiKeetaAuthService apiAuthService)
        : base(logger)
    {
        _consumerSettingsModel = consumerSettingsModel;
        _appSettingsService = appSettingsService;
        _apiConsumerService = apiConsumerService;
        _apiAuthService = apiAuthService;
        // Built once per service instance, so every method of this instance checks and reports to
        // the same renewal control.
        _controleRenovacao = new ControleRenovacaoToken(ProviderId, NomeProvider, appSettingsService, logger);
    }

    /// <summary>
    /// Returns Keeta's authorization URL, or a failed response with a message; every exception is
    /// caught and logged.
    /// </summary>
    public async Task<SingleResponse<string>> GetAuthorizationUrlAsync(string redirectUrl)
    {
        SendResult? resp = null;
        AuthorizationUrl? model = null;
        UnsuccessResponse? unsuccess = null;

        try
        {
            // A null or empty argument falls back to the consumer service's redirect URL.
            string uriredirect;
            if (!string.IsNullOrEmpty(redirectUrl))
            {
                uriredirect = redirectUrl;
            }
            else
            {
                uriredirect = _apiConsumerService.GetAuthorizationRedirectUrl();
            }

            resp = await _apiAuthService.GetAuthorizationUrlAsync(uriredirect);

            if (resp == null)
            {
                throw new RuleValidationException("Não foi possível obter uma resposta válida.");
            }

            if (resp.Content == null)
            {
                throw new RuleValidationException("Conteúdo da resposta inválido.");
            }

            // A 200 body is first read as AuthorizationUrl, and read as an error payload only if
            // that throws or yields null. Any other status is read only as an error payload.
            if (resp.StatusCode == 200)
            {
                try
                {
                    model = JsonSerializer.Deserialize<AuthorizationUrl>(resp.Content);
                }
                catch (JsonException)
                {
                }

                if (model == null)
                {
                    unsuccess = JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
                }
            }
            else
            {
                unsuccess = JsonSerializer.Deserialize<UnsuccessResponse>(resp.Content);
            }

            // An error payload's title and status are reported before the generic success and
            // model checks below.
            if (unsuccess != null)
            {
                throw new RuleValidationException($"{unsuccess.Title} ({unsuccess.Status})");
            }

            if (!resp.Success)
            {
                throw new RuleValidationException("Não foi possível acessar o resultado.");
            }

            if (model == null)
            {
                throw new RuleValidationException("Não foi obter o retorno.");
            }

            string merchantAuthorizationUrl = model.MerchantAuthorizationUrl;
            // When Keeta returns the redirect parameter empty, the chosen redirect is spliced in,
            // so "redirectUri=&state=1" becomes "redirectUri=" + uriredirect + "&state=1". A URL
            // without that exact text is returned untouched.
            string replaceredirect = "redirectUri=&";
            if (merchantAuthorizationUrl.Contains(replaceredirect))
            {
                string redirectUrlContent = "redirectUri=" + uriredirect + "&";
                merchantAuthorizationUrl = merchantAuthorizationUrl.Replace(replaceredirect, redirectUrlContent);
            }

            // Wrap merchantAuthorizationUrl in a success SingleResponse<string> and return it
            return new SingleResponse<string>(merchantAuthorizationUrl);
        }
        catch (RuleValidationException ex)
        {
            _logger?.WriteException(ex);
            return new SingleResponse<string>(false, ex.Message);
        }
        catch (Exception ex)
        {
            // The raw body is logged only for unexpected exceptions, including a JSON error while
            // reading an error payload.
            _logger?.WriteException(ex);
            _logger?.WriteInfo(resp?.Content);
            return new SingleResponse<string>(false, "Ocorreu um erro ao executar a operação.");
        }
    }

    /// <summary>
    /// Returns a usable access token, renewing and saving it when needed. forceRefresh skips the
    /// cached token and the refresh-first attempt, going to the authorization code first.
    /// </summary>
    public async Task<SingleResponse<string>> GetAccessTokenAsync(bool forceRefresh = false)
    {
        KeetaToken? tokeninfo = null;
        try
        {
            var appSettings = _appSettingsService.Ler(this.ProviderId);
            var keetaConfig = appSettings.KeetaConfig;

            // No token can be requested until SaveAuthorizationData has stored a code.
            if (string.IsNullOrEmpty(keetaConfig.AuthorizationCode))
            {
                throw new RuleValidationException("Configuração da Keeta inválida.");
            }

            // Se o token ainda estiver válido, depois de garantir que a integração não está
            // desconectada, basta devolver o token salvo, sem nenhuma chamada ao servidor de
            // autenticação.
            _controleRenovacao.GarantirConectado(appSettings.Desconexao);

            // Reuse needs four things: no forced refresh, an expiry still ahead in UTC, a stored
            // token, and a creation time within the last day. A token created 20 hours ago that
            // expires in 4 hours is returned. One created 25 hours ago is renewed even though it
            // has not expired.
            if (!forceRefresh
                && keetaConfig.TokenExpiresIn > DateTime.UtcNow && !string.IsNullOrEmpty(keetaConfig.AuthToken))
            {
                if (keetaConfig.TokenCreatedAt != null && keetaConfig.TokenCreatedAt >= DateTime.Now.AddDays(-1))
                {
                    return new SingleResponse<string>(keetaConfig.AuthToken);
                }
            }

            // Reached only when a server call is needed, so this check never blocks returning a
            // cached token.
            _controleRenovacao.GarantirForaDaEspera();
            _logger?.WriteInfo("Atualizando o token da Keeta.");

            // A consumer API token is fetched first, and each Keeta token request below sends it
            // along with ClientIdGestor.
            string tokenConsumer = await new TokenConsumer(_logger, _consumerSettingsModel).ObterTokenAsync(nameof(GetAccessTokenAsync));

            SingleResponse<KeetaToken>? resptoken = null;
            // The refresh token is tried first when one is stored. A non-null result from
            // GarantirTokenObtido is a token another flow already saved, and it is returned
            // without being saved again.
            if (!forceRefresh && !string.IsNullOrEmpty(keetaConfig.RefreshToken))
            {
                var refreshSettings = new KeetaRefreshTokenSettings()
                {
                    RefreshToken = keetaConfig.RefreshToken
                };
                resptoken = await _apiConsumerService.GetRefreshTokenAsync(tokenConsumer, _consumerSettingsModel.ClientIdGestor, refreshSettings);

                string? renovado = GarantirTokenObtido(resptoken, keetaConfig);
                if (renovado != null) return new SingleResponse<string>(renovado);

                tokeninfo = resptoken.Model;
            }

            // Runs when no refresh token was stored, when forceRefresh was set, or when the
            // refresh reply had no model.
            if (tokeninfo == null)
            {
                var tokenSettings = new KeetaAuthorizationTokenSettings()
                {
                    AuthorizationCode = keetaConfig.AuthorizationCode
                };
                resptoken = await _apiConsumerService.GetAccessTokenAsync(tokenConsumer, _consumerSettingsModel.ClientIdGestor, tokenSettings);

                string? renovado = GarantirTokenObtido(resptoken, keetaConfig);
                if (renovado != null) return new SingleResponse<string>(renovado);

                // A successful reply without a model triggers one more attempt with the stored
                // refresh token, whatever its value.
                if (resptoken.Model == null)
                {
                    var refreshSettings = new KeetaRefreshTokenSettings()
                    {
                        RefreshToken = keetaConfig.RefreshToken
                    };
                    resptoken = await _apiConsumerService.GetRefreshTokenAsync(tokenConsumer, _consumerSettingsModel.ClientIdGestor, refreshSettings);

                    string? renovado2 = GarantirTokenObtido(resptoken, keetaConfig);
                    if (renovado2 != null) return new SingleResponse<string>(renovado2);
                }
                tokeninfo = resptoken.Model;
            }

            // A success that carries no token is recorded as a transient failure, and the
            // exception it returns is thrown.
            if (tokeninfo == null)
            {
                throw _controleRenovacao.RegistrarFalhaTransitoria(null,
                    new Exception("A Keeta respondeu com sucesso, mas sem token."));
            }

            appSettings.KeetaConfig.AuthToken = tokeninfo?.AccessToken;
            appSettings.KeetaConfig.RefreshToken = tokeninfo?.RefreshToken;
            // Expiry is the current UTC time plus the returned seconds; 7200 gives a moment two
            // hours ahead, which the reuse check compares with DateTime.UtcNow.
            appSettings.KeetaConfig.TokenExpiresIn = ((DateTimeOffset)DateTime.Now.ToUniversalTime().AddSeconds((long)tokeninfo!.TokenExpirationTime!)).DateTime;
            appSettings.KeetaConfig.TokenCreatedAt = DateTime.Now;

            // The save must succeed before the renewal is recorded as a success; a failed save
            // throws and lands in the generic catch.
            _appSettingsService.SalvarConfig(this.ProviderId, appSettings).ThrowWhenFalse();

            _controleRenovacao.RegistrarSucesso();
            _logger?.WriteInfo("Token da Keeta atualizado com sucesso.");

            return new SingleResponse<string>(appSettings.KeetaConfig.AuthToken);
        }
        catch (IntegrationApiException ex) when (ex.Origem == NomeProvider)
        {
            return new SingleResponse<string>(ex);
        }
        catch (Exception e)
        {
            _logger?.WriteException(e);
            return new SingleResponse<string>(e, "Ocorreu um erro ao obter o token.");
        }
    }

    /// <summary>
    /// Returns null when the call succeeded, or a token another flow stored after Keeta permanently
    /// refused the request. Every other outcome throws the exception built by the renewal control,
    /// so callers only test for non-null.
    /// </summary>
    private string? GarantirTokenObtido(SingleResponse<KeetaToken> resptoken, KeetaConfig keetaConfig)
    {
        if (resptoken.Success) return null;
        var erro = resptoken.Exception ?? new Exception(resptoken.ErrorMessage);

        // A permanent refusal first re-reads the settings, in case a concurrent renewal already
        // replaced the token Keeta just refused.
        if (erro is ConsumerApiException erroApi && EhRecusaKeeta(erroApi))
        {
            string? tokenRenovadoPorOutro = LerTokenRenovadoPorOutroFluxo(keetaConfig);
            if (tokenRenovadoPorOutro != null) return tokenRenovadoPorOutro;

            throw _controleRenovacao.RegistrarRecusa(keetaConfig.MerchantId,
                $"A Keeta recusou o token (HTTP {erroApi.CodigoErro}): {erroApi.DescricaoErro}.", erro);
        }

        // Every other failure counts as transient, including non-API exceptions and an error
        // message with no exception; the HTTP status is passed when there is one.
        throw _controleRenovacao.RegistrarFalhaTransitoria((erro as ConsumerApiException)?.StatusCode, erro);
    }

    /// <summary>
    /// Accepts the stored token only if it is non-empty, differs from the one read when this
    /// renewal began, and has not expired.
    /// </summary>
    private string? LerTokenRenovadoPorOutroFluxo(KeetaConfig lido)
    {
        var atual = _appSettingsService.Ler(ProviderId).KeetaConfig;

        if (!string.IsNullOrEmpty(atual?.AuthToken)
            && atual.AuthToken != lido.AuthToken
            && atual.TokenExpiresIn > DateTime.UtcNow)
        {
            _logger?.WriteInfo("[Keeta] Renovação do token recusada, mas outro fluxo já tinha renovado: segue com o token novo.");
            return atual.AuthToken;
        }
        return null;
    }

    /// <summary>
    /// Needs the provider-refusal flag and a numeric error code that
    /// IntegrationApiException.EhPermanente accepts. A code such as "abc" fails to parse, so the
    /// error counts as transient.
    /// </summary>
    private static bool EhRecusaKeeta(ConsumerApiException erro)
        => erro.RecusaDoProvider && int.TryParse(erro.CodigoErro, out int codigo)
           && IntegrationApiException.EhPermanente(codigo);

    /// <summary>
    /// Clears the token, refresh token and expiry but keeps the authorization code and
    /// TokenCreatedAt, so the next GetAccessTokenAsync call exchanges the stored code for a new
    /// token.
    /// </summary>
    public IExecutionResponse ClearAuthentication()
    {
        try
        {
            var appSettings = _appSettingsService.Ler(this.ProviderId);
            appSettings.KeetaConfig.AuthToken = null;
            appSettings.KeetaConfig.RefreshToken = null;
            appSettings.KeetaConfig.TokenExpiresIn = null;

            _appSettingsService.SalvarConfig(this.ProviderId, appSettings).ThrowWhenFalse();

            return new ExecutionResponse();
        }
        catch (Exception ex)
        {
            _logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao limpar os dados da autenticação.");
        }
    }

    /// <summary>
    /// Repeated query keys arrive as one comma-joined value, as NameValueCollection returns them.
    /// </summary>
    private Dictionary<string, string> GetParams(string url)
    {
        var uri = new Uri(url);
        var query = HttpUtility.ParseQueryString(uri.Query);
        var data = new Dictionary<string, string>();
        foreach (var key in query.AllKeys)
        {
            data[key!] = query[key]!;
        }
        return data;
    }

    /// <summary>
    /// Keys are matched case-sensitively and unknown keys are ignored. Null is returned when no
    /// non-empty code is present, which SaveAuthorizationData reports as a failure.
    /// </summary>
    private AuthEventData? MapAuthEvent(Dictionary<string, string> data)
    {
        var model = new AuthEventData();

        foreach (var key in data.Keys)
        {
            if (key == "code")
            {
                model.AuthCode = data[key];
            }
            else if (key == "authId")
            {
                model.AuthId = data[key];
            }
            else if (key == "appId")
            {
                model.AppId = data[key].ToInt64();
            }
            else if (key == "timestamp")
            {
                model.Timestamp = data[key].ToInt64();
            }
            else if (key == "keetaMerchantId")
            {
                model.MerchantId = data[key].ToInt64OrNull();
            }
        }

        if (string.IsNullOrEmpty(model.AuthCode))
        {
            return null;
        }

        return model;
    }

    /// <summary>
    /// Stores the code from the callback URL. A URL the Uri constructor rejects throws there and is
    /// caught below.
    /// </summary>
    public IExecutionResponse SaveAuthorizationData(string url)
    {
        try
        {
            var data = GetParams(url);
            var eventModel = MapAuthEvent(data);

            if (eventModel == null)
            {
                return new ExecutionResponse(false, "Não foi possível obter os dados à partir da URL");
            }

            var appSettings = _appSettingsService.Ler(this.ProviderId);
            // A different code clears every stored token, so the next token request exchanges the
            // new code instead of reusing tokens from the old authorization. Saving the same code
            // again keeps them.
            if (appSettings.KeetaConfig.AuthorizationCode != eventModel.AuthCode)
            {
                appSettings.KeetaConfig.AuthToken = null;
                appSettings.KeetaConfig.RefreshToken = null;
                appSettings.KeetaConfig.TokenExpiresIn = null;
                appSettings.KeetaConfig.TokenCreatedAt = null;
            }

            appSettings.KeetaConfig.AuthorizationCode = eventModel.AuthCode;
            appSettings.KeetaConfig.AuthorizationId = eventModel.AuthId;
            appSettings.KeetaConfig.MerchantId = eventModel.MerchantId.ToStringOrNull();

            _appSettingsService.SalvarConfig(this.ProviderId, appSettings).ThrowWhenFalse();

            // Runs only after the save succeeds, so a failed save leaves the disconnection and
            // waiting state as they were.
            _appSettingsService.LimparDesconexao(this.ProviderId, "nova autorização da Keeta");
            _controleRenovacao.ReiniciarEspera();

            return new ExecutionResponse(true, "Dados salvos com sucesso!");
        }
        catch (Exception ex)
        {
            _logger?.WriteException(ex);
            return new ExecutionResponse(false, "Ocorreu um erro ao limpar os dados da autenticação.");
        }
    }
}
