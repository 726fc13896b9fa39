/*
 * Obtains an access token for the authentication API and caches it. Tokens and credentials are
 * stored encrypted through the text configuration service. Callers usually ask
 * GetRefreshedAccessTokenAsync for a token, which tries in turn a process-wide static cache, the
 * stored access token, a refresh with the stored refresh token, and finally a login with the
 * stored credentials. Each successful login or refresh saves both returned tokens and updates the
 * cache. ClearTokens, Logout and a 401 passed to ValidateResponse wipe that state. The login,
 * credential and clearing methods log exceptions and return them in response objects instead of
 * throwing.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Crypto;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Auth;
using Consumer.ServiceAbstractions.Services.Auth.AuthModels;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;
using Consumer.Auth.Provider;
using Consumer.Auth.Provider.Models.Auth;
using Consumer.Providers.Application.Jwt;
using Consumer.Providers.Application.Services;
using Consumer.Utils.Extensions.Logging;
using Newtonsoft.Json;
using CALVONO.Consumer.Data.Context;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Consumer.Services.Auth
{
  public class AuthService : ServiceContext, IAuthService
  {
    /// <summary>
    /// The same value is passed to CryptoUtility for every encryption and decryption in this class.
    /// Anything written by SaveTokens or SaveCredentialsInternal must be read back with it.
    /// </summary>
    private const string SENHA = "<crypto-password>";

    /// <summary>
    /// Static, so the cache is shared by every AuthService instance in the process. Each successful
    /// login or refresh sets it, GetRefreshedAccessTokenAsync overwrites it with the stored token,
    /// and ClearConfigurations resets it to null.
    /// </summary>
    private static string activeToken = null;

    /// <summary>
    /// Built lazily by the first login or refresh call, using settings from AuthApiConfig, then
    /// reused for the life of this instance.
    /// </summary>
    private IAuthClient _authClient;

    public AuthService()
    {
    }

    /// <summary>
    /// Passes the logger and database settings on to ServiceContext. Being internal, it can only be
    /// called from within this assembly.
    /// </summary>
    internal AuthService(ILogger logger, DbAccessSettings settings) : base(logger, settings)
    {
    }

    internal AuthService(ILogger logger, ConsumerContext context) : base(logger, context)
    {
    }

    /// <summary>
    /// Returns null when the lookup fails or the stored value is null or empty, so "never set" and
    /// "cleared" look the same to callers. When decriptar is true, a value that CryptoUtility
    /// rejects with FormatException is logged and returned undecrypted rather than failing the
    /// call.
    /// </summary>
    private string GetConfigurationInternal(ConfiguracoesTexto key, bool decriptar)
    {
      var value = default(string);

      var response = SrvFactory.CriarConfiguracaoTextoService().SelecionarValor(key);
      if (!response.Success)
        return value;

      if (string.IsNullOrEmpty(response.Model))
        return value;

      if (decriptar)
        try
        {
          value = CryptoUtility.Decrypt(response.Model, senha: SENHA);
        }
        catch (FormatException fe)
        {
          Logger?.WriteError(fe.Message);
          value = response.Model;
        }
      else
        value = response.Model;

      return value;
    }

    /// <summary>
    /// Resets the static cache before touching storage, so this process stops using the old token
    /// even if a Salvar call then throws. The tokens are overwritten with empty strings, which
    /// GetConfigurationInternal later reads as null.
    /// </summary>
    private void ClearConfigurations(bool clearCredentials, string description)
    {
      Logger?.WriteAlert(description ?? "ND");

      activeToken = null;

      var configuracaoTextoService = SrvFactory.CriarConfiguracaoTextoService();

      configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthAccessToken, string.Empty);
      configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthRefreshToken, string.Empty);

      // Credentials are wiped only by Logout and by a 401 in ValidateResponse. The general log
      // entry is keyed by the credentials setting name and records the given description.
      if (clearCredentials)
      {
        configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthCredentials, string.Empty);

        SrvFactory.CriarLogGeralService()
          .Criar(ConfiguracoesTexto.ConsumerAuthCredentials.ToString(), descricao: description);
      }
    }

    /// <summary>
    /// Serializes the whole settings object to JSON and encrypts it as one value. This is the
    /// format ReadCredentialsInternal decrypts and deserializes.
    /// </summary>
    private void SaveCredentialsInternal(ConsumerAuthSettings settings)
    {
      var json = JsonConvert.SerializeObject(settings);
      var value = CryptoUtility.Encrypt(json, senha: SENHA);

      var configuracaoTextoService = SrvFactory.CriarConfiguracaoTextoService();
      configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthCredentials, value);
    }

    private ConsumerAuthSettings ReadCredentialsInternal()
    {
      var json = GetConfigurationInternal(ConfiguracoesTexto.ConsumerAuthCredentials, decriptar: true);
      // Null means no credentials are stored or they were cleared. The login paths turn this into
      // an UnauthorizedAccessException, while GetCredentials returns it as a null model.
      if (json == null)
        return null;

      return JsonConvert.DeserializeObject<ConsumerAuthSettings>(json);
    }

    /// <summary>
    /// Errors from serialization, encryption or storage are logged and returned in the response
    /// instead of being thrown.
    /// </summary>
    public IExecutionResponse SaveCredentials(ConsumerAuthSettings settings)
    {
      try
      {
        SaveCredentialsInternal(settings);
        return new ExecutionResponse();
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new ExecutionResponse(ex);
      }
    }

    public SingleResponse<ConsumerAuthSettings> GetCredentials()
    {
      try
      {
        return new SingleResponse<ConsumerAuthSettings>(ReadCredentialsInternal());
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<ConsumerAuthSettings>(ex);
      }
    }

    /// <summary>
    /// A null or empty token is saved as null, not encrypted. Both keys are always written, so a
    /// response without a refresh token replaces any earlier stored one.
    /// </summary>
    private void SaveTokens(string accessToken, string refreshToken)
    {
      var encryptedAccessToken = default(string);
      var encryptedRefreshToken = default(string);

      if (!string.IsNullOrEmpty(accessToken))
        encryptedAccessToken = CryptoUtility.Encrypt(accessToken, senha: SENHA);

      if (!string.IsNullOrEmpty(refreshToken))
        encryptedRefreshToken = CryptoUtility.Encrypt(refreshToken, senha: SENHA);

      var configuracaoTextoService = SrvFactory.CriarConfiguracaoTextoService();

      configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthAccessToken, encryptedAccessToken);
      configuracaoTextoService.Salvar(ConfiguracoesTexto.ConsumerAuthRefreshToken, encryptedRefreshToken);
    }

    private async Task<string> AuthByRefreshTokenInternalAsync(RefreshCredentialsRequest request)
    {
      // The client is created once per instance, so AuthApiConfig settings are read only on the
      // first call.
      _authClient ??= AuthClient.CreateClient(AuthApiConfig.GetApiSettings());
      var response = await _authClient.Auth.RefreshTokenAsync(request);

      if (response.HasError())
      {
        Logger?.WriteAlert(response.StatusCode.ToString());

        // The request JSON is logged only while a debugger is attached. The status and the
        // response JSON are always logged.
        if (System.Diagnostics.Debugger.IsAttached)
        {
          Logger?.WriteAlert(response.JsonRequest);
        }

        Logger?.WriteAlert(response.JsonResponse);

        // A client error status from 400 to 499, for example 401 for a rejected refresh token,
        // becomes UnauthorizedAccessException. Any other error status, such as 500 or 503, becomes
        // RuleValidationException, which the public methods log as a message only.
        if (response.StatusCode >= HttpStatusCode.BadRequest
            && response.StatusCode < HttpStatusCode.InternalServerError)
          throw new UnauthorizedAccessException(response.ErrorMessage);

        throw new RuleValidationException(response.ErrorMessage);
      }

      // Both new tokens are persisted before returning. The caller puts the access token into the
      // static cache.
      SaveTokens(response.AccessToken, response.RefreshToken);
      return response.AccessToken;
    }

    private async Task<string> AuthByUserNamePasswordInternalAsync(AuthenticateCredentialsRequest request)
    {
      _authClient ??= AuthClient.CreateClient(AuthApiConfig.GetApiSettings());
      var response = await _authClient.Auth.AuthenticateAsync(request);

      if (response.HasError())
      {
        // Same error mapping as the refresh path, except that the status is logged as an error
        // rather than an alert.
        Logger?.WriteError(response.StatusCode.ToString());

        if (System.Diagnostics.Debugger.IsAttached)
        {
          Logger?.WriteAlert(response.JsonRequest);
        }

        Logger?.WriteAlert(response.JsonResponse);

        if (response.StatusCode >= HttpStatusCode.BadRequest
          && response.StatusCode < HttpStatusCode.InternalServerError)
          throw new UnauthorizedAccessException(response.ErrorMessage);

        throw new RuleValidationException(response.ErrorMessage);
      }

      SaveTokens(response.AccessToken, response.RefreshToken);
      return response.AccessToken;
    }

    /// <summary>
    /// Null or empty is rejected before IsExpired is called. Otherwise validity rests only on that
    /// expiry check.
    /// </summary>
    private static bool HasValidAuthAccessToken(string accessToken)
    {
      if (string.IsNullOrEmpty(accessToken))
        return false;

      return !accessToken.IsExpired();
    }

    private static bool HasValidAuthRefreshToken(string refreshToken)
    {
      if (string.IsNullOrEmpty(refreshToken))
        return false;

      return !refreshToken.IsExpired();
    }

    /// <summary>
    /// Logs in with the stored credentials, including their code. Missing credentials come back as
    /// a failed response carrying the "could not read credentials" message.
    /// </summary>
    public async Task<SingleResponse<string>> AuthAsync()
    {
      try
      {
        var settings = ReadCredentialsInternal()
          ?? throw new UnauthorizedAccessException("Não foi possível ler as credenciais!");

        var request = new AuthenticateCredentialsRequest(settings.User, settings.Password, settings.Code);
        activeToken = await AuthByUserNamePasswordInternalAsync(request);

        return new SingleResponse<string>(activeToken);
      }
      catch (UnauthorizedAccessException uae)
      {
        Logger?.WriteException(uae);
        // An authorization failure returns Success false with the message and keeps the exception
        // on the response for the caller to inspect.
        var response = new SingleResponse<string>(false, uae.Message)
        {
          Exception = uae
        };
        return response;
      }
      catch (RuleValidationException rve)
      {
        Logger?.WriteError(rve.Message);
        return new SingleResponse<string>(rve);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<string>(ex);
      }
    }

    /// <summary>
    /// Logs in with credentials supplied by the caller but does not save them. Later automatic
    /// renewal still uses whatever SaveCredentials stored.
    /// </summary>
    public async Task<SingleResponse<string>> AuthAsync(string user, string password)
    {
      try
      {
        var request = new AuthenticateCredentialsRequest(user, password);
        activeToken = await AuthByUserNamePasswordInternalAsync(request);

        return new SingleResponse<string>(activeToken);
      }
      catch (UnauthorizedAccessException uae)
      {
        Logger?.WriteException(uae);
        var response = new SingleResponse<string>(false, uae.Message)
        {
          Exception = uae
        };
        return response;
      }
      catch (RuleValidationException rve)
      {
        Logger?.WriteError(rve.Message);
        return new SingleResponse<string>(rve);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<string>(ex);
      }
    }

    /// <summary>
    /// Same as the two-argument overload, but the code is added to the request.
    /// </summary>
    public async Task<SingleResponse<string>> AuthAsync(string user, string password, int code)
    {
      try
      {
        var request = new AuthenticateCredentialsRequest(user, password, code);
        activeToken = await AuthByUserNamePasswordInternalAsync(request);

        return new SingleResponse<string>(activeToken);
      }
      catch (UnauthorizedAccessException uae)
      {
        Logger?.WriteException(uae);
        var response = new SingleResponse<string>(false, uae.Message)
        {
          Exception = uae
        };
        return response;
      }
      catch (RuleValidationException rve)
      {
        Logger?.WriteError(rve.Message);
        return new SingleResponse<string>(rve);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<string>(ex);
      }
    }

    /// <summary>
    /// Does not check the stored refresh token first. A missing token is sent as null and an
    /// expired one is sent anyway, so the API's error status decides which exception results.
    /// </summary>
    public async Task<SingleResponse<string>> AuthByRefreshTokenAsync()
    {
      try
      {
        var refreshToken = GetConfigurationInternal(ConfiguracoesTexto.ConsumerAuthRefreshToken, decriptar: true);
        var request = new RefreshCredentialsRequest(refreshToken);
        activeToken = await AuthByRefreshTokenInternalAsync(request);

        return new SingleResponse<string>(activeToken);
      }
      catch (UnauthorizedAccessException uae)
      {
        Logger?.WriteException(uae);
        var response = new SingleResponse<string>(false, uae.Message)
        {
          Exception = uae
      };
        return response;
      }
      catch (RuleValidationException rve)
      {
        Logger?.WriteError(rve.Message);
        return new SingleResponse<string>(rve);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<string>(ex);
      }
    }

    public async Task<SingleResponse<string>> GetRefreshedAccessTokenAsync()
    {
      try
      {
        // se a variavel estadtica de sessão for valida, usa o token como esta.
        if (HasValidAuthAccessToken(activeToken))
          return new SingleResponse<string>(activeToken);

        // o token não esta na sessão, tenta obter da base de dados
        activeToken = GetConfigurationInternal(ConfiguracoesTexto.ConsumerAuthAccessToken, decriptar: true);
        // activeToken now holds the stored value, possibly null or expired. If a later step
        // throws, the cache keeps that value rather than the earlier one.
        if (HasValidAuthAccessToken(activeToken))
          return new SingleResponse<string>(activeToken);

        var refreshToken = GetConfigurationInternal(ConfiguracoesTexto.ConsumerAuthRefreshToken, decriptar: true);

        // se o refreshtoken não existir ou não for valido, tenta acesso usando as informações de user e senha
        if (HasValidAuthRefreshToken(refreshToken))
        {
          // tenta obter o acesstoken usando refreshtoken
          var request = new RefreshCredentialsRequest(refreshToken);
          // A refresh rejected by the API throws here and goes straight to the catch blocks. Only
          // a refresh that succeeds but yields an empty or expired token falls through to the
          // credentials login below.
          activeToken = await AuthByRefreshTokenInternalAsync(request);

          if (HasValidAuthAccessToken(activeToken))
            return new SingleResponse<string>(activeToken);
        }

        // aqui esta sem accesstoken e sem refreshtoken válidos, tenta acesso usando user e senha
        var settings = ReadCredentialsInternal()
              ?? throw new UnauthorizedAccessException("Não foi possível ler as credenciais!");

        var requestByUserPassword = new AuthenticateCredentialsRequest(settings.User, settings.Password, settings.Code);
        activeToken = await AuthByUserNamePasswordInternalAsync(requestByUserPassword);

        // A login that succeeds but returns an empty or expired token is reported as unauthorized
        // rather than returned.
        if (!HasValidAuthAccessToken(activeToken))
          throw new UnauthorizedAccessException("AccessToken inválido!");

        return new SingleResponse<string>(activeToken);
      }
      catch (UnauthorizedAccessException uae)
      {
        Logger?.WriteException(uae);
        var response = new SingleResponse<string>(false, uae.Message)
        {
          Exception = uae
        };
        return response;
      }
      catch (RuleValidationException rve)
      {
        Logger?.WriteError(rve.Message);
        return new SingleResponse<string>(rve);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
        return new SingleResponse<string>(ex);
      }
    }

    /// <summary>
    /// Drops the tokens but keeps the stored credentials, so the next GetRefreshedAccessTokenAsync
    /// can log in again without user input.
    /// </summary>
    public void ClearTokens(string description)
    {
      try
      {
        ClearConfigurations(clearCredentials: false, description);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Also erases the stored credentials. Their empty value reads back as null, so automatic
    /// renewal fails with the credentials message until SaveCredentials is called again.
    /// </summary>
    public void Logout(string description)
    {
      try
      {
        ClearConfigurations(clearCredentials: true, description);
      }
      catch (Exception ex)
      {
        Logger?.WriteException(ex);
      }
    }

    /// <summary>
    /// Only a 401 status causes a clear, and it removes the credentials as well as the tokens, just
    /// like Logout. Any other status leaves everything untouched.
    /// </summary>
    public void ValidateResponse(Providers.Application.Models.Response response)
    {
      if (response.StatusCode == HttpStatusCode.Unauthorized)
        try
        {
          ClearConfigurations(clearCredentials: true, description: "Unauthorized");
        }
        catch (Exception ex)
        {
          Logger?.WriteException(ex);
        }
    }

    /// <summary>
    /// Applies the same null, empty and expiry test as the internal checks to the given token,
    /// without consulting the cache or storage.
    /// </summary>
    public bool ValidateAccessToken(string accessToken)
    {
      var result = false;

      if (HasValidAuthAccessToken(accessToken))
        result = true;

      return result;
    }
  }

}
