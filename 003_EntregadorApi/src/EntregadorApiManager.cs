using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ApiClient.Abstractions.Entregador;
using ApiClient.Abstractions.Entregador.Modelos;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace EntregadorApi
{
    /// <summary>
    /// Sends JSON requests through the shared HttpClient and turns every outcome, including thrown
    /// exceptions, into a SingleResponse&lt;string&gt;; callers never need their own try/catch.
    /// </summary>
    public class EntregadorApiManager : IApiManager
    {
        private const string MEDIATYPE_JSON = "application/json";
        /// <summary>
        /// Not read anywhere in this class; the effective request timeout is the 35 seconds set on
        /// the shared client.
        /// </summary>
        public const byte TEMPO_CLOUDF_SEG = 100; // Tempo de espera máximo - definição de quanto tempo posso esperar para obter algo - Dependência do CloudFlare
        private readonly ILogger logger;
        /// <summary>
        /// Must be set before any call with options.Autenticate true; otherwise
        /// GetAccessTokenInternalAsync throws and the call returns a failed response.
        /// </summary>
        public Func<Task<string>> GetAccessTokenCallback { get; set; }
        public IConversorResultado Conversor { get; set; }

        /// <summary>
        /// A null logger is allowed: every logging call uses the null-conditional operator.
        /// </summary>
        public EntregadorApiManager(ILogger log)
        {
            this.logger = log;
            Conversor = new ConversorResultado(logger);
        }

        #region Privados

        /// <summary>
        /// Takes a null response or content and never throws, so logging cannot replace the result
        /// the caller builds.
        /// </summary>
        private void LogResponseMessageInternal(HttpResponseMessage resposta, string jsonContent)
        {
            try
            {
                // Caso tenha algo de errado na operação registramos o log para que possamos acompanhar os problemas.
                logger?.WriteAlert($"Execução sem sucesso: {resposta?.RequestMessage.RequestUri} - {resposta?.StatusCode}: {resposta?.ReasonPhrase}");
                // GET and DELETE pass null here because they send no body; POST, PUT and PATCH log
                // the JSON that was sent, not the response.
                if (!string.IsNullOrEmpty(jsonContent))
                    logger?.WriteInfo(jsonContent);
            }
            catch (Exception ex)
            {
                logger?.WriteError(ex, $"Ocorreu um erro ao registrar o log da resposta web.");
            }
        }

        /// <summary>
        /// Método que prepara o serviço para que possamos utilizar o serviço apropriadamente
        /// </summary>
        private void PrepararServico()
        {
            // Deve estar presente antes de qualquer requisição para funcionar bem sem problemas
            System.Net.ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// Método que obtém o token de acesso de maneira interna com as verificações necessárias (insistência).
        /// </summary>
        /// <returns></returns>
        private async Task<string> GetAccessTokenInternalAsync()
        {
            // A missing callback, a null task and a null or empty token all end in the same
            // RuleValidationException.
            var tokenTask = GetAccessTokenCallback?.Invoke();
            string authorizationToken = tokenTask != null ? await tokenTask : null;
            if (string.IsNullOrEmpty(authorizationToken))
                throw new RuleValidationException($"Não foi possível obter o token");
            return authorizationToken;
        }
        #endregion

        #region Métodos Get
        /// <summary>
        /// A non-success status still returns the response body in Model, so callers can read the
        /// server's error payload.
        /// </summary>
        public async Task<SingleResponse<string>> EnviarGetAsync(string url, RequestOptions options)
        {
            // 1. Toda requisição deve estar presente dentro de um bloco try/catch... Isso é essencial, pois a requisição não sabe gerenciar alguns erros internos que podem ocorrer e travar a aplicação.
            // 2. Dentro do mesmo bloco try/catch a requisição deve ser feita dentro de um using para garantir que não ocorram vazamentos de agulhas...
            // 3. Dentro do bloco da requisição um (sub)bloco try/catch será criado para capturar os problemas que ocorrem por requisição... Cabe ressaltar que apenas essa parte prepara o retorno de final do método... Isso é importante.
            // 4. O resultado garante que tudo que não foi possível tratar retornará algo coerente para o cliente do serviço saber o que ocorreu.

            SingleResponse<string> resultado = null;
            string modelo = null;
            bool sucesso = false;
            try
            {
                // Expect100Continue is a process-wide ServicePointManager setting, so setting it
                // here also affects requests made by PUT, PATCH and DELETE.
                PrepararServico();
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                // The token is requested again on each call; no caching happens here.
                if (options.Autenticate)
                {
                    string authorizationToken = await GetAccessTokenInternalAsync();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                }
                // Disposing the response frees the connection back to the pool; the shared
                // HttpClient itself is never disposed.
                using (HttpResponseMessage resposta = await EntregadorApiHelper.ApiHttpClient.SendAsync(request))
                {
                    try
                    {
                        // Read before the body so a failure while reading still leaves the
                        // status-based success flag.
                        sucesso = resposta.IsSuccessStatusCode;
                        var dados = await resposta.Content.ReadAsByteArrayAsync();
                        // The body is always decoded as UTF-8, whatever charset the response
                        // declares.
                        modelo = Encoding.UTF8.GetString(dados, 0, dados.Length);
                    }
                    catch (HttpRequestException ex)
                    {
                        logger?.WriteException(ex);
                        resultado = new SingleResponse<string>(ex);
                    }
                    // Runs after the inner catch too, so a non-success status is logged even when
                    // reading the body failed.
                    if (!sucesso)
                        LogResponseMessageInternal(resposta, null);
                }
                // Null here means the body was read without an HttpRequestException; otherwise the
                // exception response built above is kept.
                if (resultado == null)
                {
                    if (sucesso)
                        resultado = new SingleResponse<string>(true, "Envio realizado com sucesso.");
                    else
                        resultado = new SingleResponse<string>(false, "Ocorreu um erro na requisição web com o Consumer Entregador.");
                    resultado.Model = modelo;
                }
            }
            catch (ResponseException ex)
            {
                logger?.WriteResponse(ex.Response);
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                logger?.WriteError(ex.Message);
                resultado = new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                // Catches timeouts and network faults from SendAsync, which surface as exceptions
                // and not as status codes.
                resultado = new SingleResponse<string>(ex, $"Ocorreu um erro ao realizar a operação 'EnviarGetAsync'");
            }
            return resultado;
        }
        #endregion

        #region Métodos Post

        /// <summary>
        /// A null jsonContent makes StringContent throw; the outer catch turns that into a failed
        /// response instead of letting it escape.
        /// </summary>
        public async Task<SingleResponse<string>> EnviarPostAsync(string url, RequestOptions options, string jsonContent)
        {
            // 1. Toda requisição deve estar presente dentro de um bloco try/catch... Isso é essencial, pois a requisição não sabe gerenciar alguns erros internos que podem ocorrer e travar a aplicação.
            // 2. Dentro do mesmo bloco try/catch a requisição deve ser feita dentro de um using para garantir que não ocorram vazamentos de agulhas...
            // 3. Dentro do bloco da requisição um (sub)bloco try/catch será criado para capturar os problemas que ocorrem por requisição... Cabe ressaltar que apenas essa parte prepara o retorno de final do método... Isso é importante.
            // 4. O resultado garante que tudo que não foi possível tratar retornará algo coerente para o cliente do serviço saber o que ocorreu.

            SingleResponse<string> resultado = null;
            string modelo = null;
            bool sucesso = false;
            try
            {
                PrepararServico();
                // The body goes out as UTF-8 with media type application/json, matching the Accept
                // header set on the client.
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(jsonContent, Encoding.UTF8, MEDIATYPE_JSON)
                };
                if (options.Autenticate)
                {
                    string authorizationToken = await GetAccessTokenInternalAsync();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                }
                // Body, status and logging follow the same steps as EnviarGetAsync; only the
                // method and the request body differ.
                using (HttpResponseMessage resposta = await EntregadorApiHelper.ApiHttpClient.SendAsync(request))
                {
                    try
                    {
                        sucesso = resposta.IsSuccessStatusCode;
                        var dados = await resposta.Content.ReadAsByteArrayAsync();
                        modelo = Encoding.UTF8.GetString(dados, 0, dados.Length);
                    }
                    catch (HttpRequestException ex)
                    {
                        logger?.WriteException(ex);
                        resultado = new SingleResponse<string>(ex);
                    }
                    if (!sucesso)
                        LogResponseMessageInternal(resposta, jsonContent);
                }
                if (resultado == null)
                {
                    if (sucesso)
                        resultado = new SingleResponse<string>(true, "Envio realizado com sucesso.");
                    else
                        resultado = new SingleResponse<string>(false, "Ocorreu um erro na requisição web com o Consumer Entregador.");
                    resultado.Model = modelo;
                }
            }
            catch (ResponseException ex)
            {
                logger?.WriteResponse(ex.Response);
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                logger?.WriteError(ex.Message);
                resultado = new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                resultado = new SingleResponse<string>(ex, $"Ocorreu um erro ao realizar a operação 'EnviarPostAsync'");
            }
            return resultado;
        }
        #endregion

        #region Métodos Put
        /// <summary>
        /// Same flow as EnviarPostAsync with the PUT method.
        /// </summary>
        public async Task<SingleResponse<string>> EnviarPutAsync(string url, RequestOptions options, string jsonContent)
        {
            // 1. Toda requisição deve estar presente dentro de um bloco try/catch... Isso é essencial, pois a requisição não sabe gerenciar alguns erros internos que podem ocorrer e travar a aplicação.
            // 2. Dentro do mesmo bloco try/catch a requisição deve ser feita dentro de um using para garantir que não ocorram vazamentos de agulhas...
            // 3. Dentro do bloco da requisição um (sub)bloco try/catch será criado para capturar os problemas que ocorrem por requisição... Cabe ressaltar que apenas essa parte prepara o retorno de final do método... Isso é importante.
            // 4. O resultado garante que tudo que não foi possível tratar retornará algo coerente para o cliente do serviço saber o que ocorreu.

            SingleResponse<string> resultado = null;
            string modelo = null;
            bool sucesso = false;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Put, url)
                {
                    Content = new StringContent(jsonContent, Encoding.UTF8, MEDIATYPE_JSON)
                };
                if (options.Autenticate)
                {
                    string authorizationToken = await GetAccessTokenInternalAsync();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                }
                using (HttpResponseMessage resposta = await EntregadorApiHelper.ApiHttpClient.SendAsync(request))
                {
                    try
                    {
                        sucesso = resposta.IsSuccessStatusCode;
                        var dados = await resposta.Content.ReadAsByteArrayAsync();
                        modelo = Encoding.UTF8.GetString(dados, 0, dados.Length);
                    }
                    catch (HttpRequestException ex)
                    {
                        logger?.WriteException(ex);
                        resultado = new SingleResponse<string>(ex);
                    }
                    if (!sucesso)
                        LogResponseMessageInternal(resposta, jsonContent);
                }
                if (resultado == null)
                {
                    if (sucesso)
                        resultado = new SingleResponse<string>(true, "Envio realizado com sucesso.");
                    else
                        resultado = new SingleResponse<string>(false, "Ocorreu um erro na requisição web com o Consumer Entregador.");
                    resultado.Model = modelo;
                }
            }
            catch (ResponseException ex)
            {
                logger?.WriteResponse(ex.Response);
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                logger?.WriteError(ex.Message);
                resultado = new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                resultado = new SingleResponse<string>(ex, $"Ocorreu um erro ao realizar a operação 'EnviarPutAsync'");
            }
            return resultado;
        }
        #endregion

        #region Métodos Patch
        public async Task<SingleResponse<string>> EnviarPatchAsync(string url, RequestOptions options, string jsonContent)
        {
            // 1. Toda requisição deve estar presente dentro de um bloco try/catch... Isso é essencial, pois a requisição não sabe gerenciar alguns erros internos que podem ocorrer e travar a aplicação.
            // 2. Dentro do mesmo bloco try/catch a requisição deve ser feita dentro de um using para garantir que não ocorram vazamentos de agulhas...
            // 3. Dentro do bloco da requisição um (sub)bloco try/catch será criado para capturar os problemas que ocorrem por requisição... Cabe ressaltar que apenas essa parte prepara o retorno de final do método... Isso é importante.
            // 4. O resultado garante que tudo que não foi possível tratar retornará algo coerente para o cliente do serviço saber o que ocorreu.

            SingleResponse<string> resultado = null;
            string modelo = null;
            bool sucesso = false;
            try
            {
                // Built from the string "PATCH" because the .NET Framework HttpMethod type has no
                // Patch member.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), url)
                {
                    Content = new StringContent(jsonContent, Encoding.UTF8, MEDIATYPE_JSON)
                };
                if (options.Autenticate)
                {
                    string authorizationToken = await GetAccessTokenInternalAsync();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                }
                using (HttpResponseMessage resposta = await EntregadorApiHelper.ApiHttpClient.SendAsync(request))
                {
                    try
                    {
                        sucesso = resposta.IsSuccessStatusCode;
                        var dados = await resposta.Content.ReadAsByteArrayAsync();
                        modelo = Encoding.UTF8.GetString(dados, 0, dados.Length);
                    }
                    catch (HttpRequestException ex)
                    {
                        logger?.WriteException(ex);
                        resultado = new SingleResponse<string>(ex);
                    }
                    if (!sucesso)
                        LogResponseMessageInternal(resposta, jsonContent);
                }
                if (resultado == null)
                {
                    if (sucesso)
                        resultado = new SingleResponse<string>(true, "Envio realizado com sucesso.");
                    else
                        resultado = new SingleResponse<string>(false, "Ocorreu um erro na requisição web com o Consumer Entregador.");
                    resultado.Model = modelo;
                }
            }
            catch (ResponseException ex)
            {
                logger?.WriteResponse(ex.Response);
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                logger?.WriteError(ex.Message);
                resultado = new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                resultado = new SingleResponse<string>(ex, $"Ocorreu um erro ao realizar a operação 'EnviarPatchAsync'");
            }
            return resultado;
        }
        #endregion

        #region Métodos Delete

        /// <summary>
        /// Same flow as EnviarGetAsync with the DELETE method; no request body is sent or logged.
        /// </summary>
        public async Task<SingleResponse<string>> EnviarDeleteAsync(string url, RequestOptions options)
        {
            // 1. Toda requisição deve estar presente dentro de um bloco try/catch... Isso é essencial, pois a requisição não sabe gerenciar alguns erros internos que podem ocorrer e travar a aplicação.
            // 2. Dentro do mesmo bloco try/catch a requisição deve ser feita dentro de um using para garantir que não ocorram vazamentos de agulhas...
            // 3. Dentro do bloco da requisição um (sub)bloco try/catch será criado para capturar os problemas que ocorrem por requisição... Cabe ressaltar que apenas essa parte prepara o retorno de final do método... Isso é importante.
            // 4. O resultado garante que tudo que não foi possível tratar retornará algo coerente para o cliente do serviço saber o que ocorreu.

            SingleResponse<string> resultado = null;
            string modelo = null;
            bool sucesso = false;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Delete, url);
                if (options.Autenticate)
                {
                    string authorizationToken = await GetAccessTokenInternalAsync();
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
                }
                using (HttpResponseMessage resposta = await EntregadorApiHelper.ApiHttpClient.SendAsync(request))
                {
                    try
                    {
                        sucesso = resposta.IsSuccessStatusCode;
                        var dados = await resposta.Content.ReadAsByteArrayAsync();
                        modelo = Encoding.UTF8.GetString(dados, 0, dados.Length);
                    }
                    catch (HttpRequestException ex)
                    {
                        logger?.WriteException(ex);
                        resultado = new SingleResponse<string>(ex);
                    }
                    if (!sucesso)
                        LogResponseMessageInternal(resposta, null);
                }
                if (resultado == null)
                {
                    if (sucesso)
                        resultado = new SingleResponse<string>(true, "Envio realizado com sucesso.");
                    else
                        resultado = new SingleResponse<string>(false, $"Ocorreu um erro na requisição web com o Consumer Entregador.");
                    resultado.Model = modelo;
                }
            }
            catch (ResponseException ex)
            {
                logger?.WriteResponse(ex.Response);
                resultado = ex.Response.ToSingleResponse<string>();
            }
            catch (RuleValidationException ex)
            {
                logger?.WriteError(ex.Message);
                resultado = new SingleResponse<string>(false, ex.Message);
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                resultado = new SingleResponse<string>(ex, $"Ocorreu um erro ao realizar a operação 'EnviarDeleteAsync'");
            }
            return resultado;
        }
        #endregion

    }
}
