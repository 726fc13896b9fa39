using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

namespace EntregadorApi
{
    /// <summary>
    /// Holds the single shared HttpClient for the Entregador API; its base address, timeout and
    /// default headers are fixed once in the static constructor and apply to every request.
    /// </summary>
    public class EntregadorApiHelper
    {
        /// <summary>
        /// Tempo de timeout da aplicação em segundos, esse tempo é baseado no tempo padrão do CloudFlare.
        /// </summary>
        private const byte TIMEOUT_REQUESTS_SECONDS = 35;

        /// <summary>
        /// Endereço da API em produção
        /// </summary>
        private const string ENDERECO_PRODUCAO = "https://deliveryman.api.example/";

        /// <summary>
        /// Endereço da API em sandbox
        /// </summary>
        private const string ENDERECO_SANDBOX = "https://deliveryman-sandbox.api.example/";

        /// <summary>
        /// Endereço da API em beta
        /// </summary>
        private const string ENDERECO_BETA = "https://deliveryman-beta.api.example/";

        /// <summary>
        /// Objeto HttpClient que será utilizado na aplicação
        /// </summary>
        public static readonly HttpClient ApiHttpClient;

        #region Construtores/Destrutores

        /// <summary>
        /// Runs once per process, so the sandbox or production choice made here holds until restart
        /// even if the sandbox flag changes later.
        /// </summary>
        static EntregadorApiHelper()
        {
            // The timeout comes from TIMEOUT_REQUESTS_SECONDS, 35 seconds, not from
            // TEMPO_CLOUDF_SEG in the manager.
            ApiHttpClient = new HttpClient
            {
                BaseAddress = new Uri(ObterEndereco(CALVONO.Common.Sandbox.IsSandbox).BaseAdress),
                Timeout = new TimeSpan(0, 0, TIMEOUT_REQUESTS_SECONDS),
            };
            // Accept is cleared before adding JSON so the default headers hold exactly one Accept
            // value.
            ApiHttpClient.DefaultRequestHeaders.Accept.Clear();
            ApiHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var entryAssembly = Assembly.GetEntryAssembly()?.GetName();
            // Falls back to "Consumer" and "Unknown" when there is no entry assembly, since
            // ProductInfoHeaderValue rejects a null name.
            var product = new ProductInfoHeaderValue(entryAssembly?.Name ?? "Consumer", entryAssembly?.Version?.ToString() ?? "Unknown");
            var comment = new ProductInfoHeaderValue("(+https://www.vendor.example)");
            ApiHttpClient.DefaultRequestHeaders.UserAgent.Add(product);
            ApiHttpClient.DefaultRequestHeaders.UserAgent.Add(comment);
        }
        #endregion

        /// <summary>
        /// Método que obtém o endereço com prioridade apontada
        /// </summary>
        /// <param name="isSandbox"></param>
        /// <returns></returns>
        public static RequestAddress ObterEndereco(bool isSandbox)
        {
            // Production always uses the fixed address; only the sandbox can be redirected by the
            // local file.
            var address = new RequestAddress();
            if (isSandbox)
            {
                address.BaseAdress = ENDERECO_SANDBOX;
                try
                {
                    var localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALVONO Tecnologia", "CreateInstall", "entregadorApi.config");
                    // The whole file, trimmed, must be a single absolute http or https URL;
                    // anything else keeps the default sandbox address.
                    var customSandboxAddress = File.ReadAllText(localFilePath).Trim();
                    if (Uri.TryCreate(customSandboxAddress, UriKind.Absolute, out var uri))
                        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                            address.BaseAdress = customSandboxAddress;
                }
                catch (Exception)
                {
                    // Problemas que possam ocorrer na alteração do endereço não devem impactar no funcionamento da aplicação
                    // Na maioria dos erros será o caso que o arquivo de configuração não exista e isso é totalmente normal
                }
            }
            else
                address.BaseAdress = ENDERECO_PRODUCAO;
            // BaseAdress is never null on return: the default for either branch is set before any
            // override is tried.
            return address;
        }
    }
}
