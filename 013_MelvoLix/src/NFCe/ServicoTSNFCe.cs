/*
 * Sends NFC-e and SAT operations as form posts to a fiscal service and turns the text replies into
 * typed results. FactoryNFCe builds an AmbienteNFCe whose URLs all hang off one base for the local
 * server, or are left null for the online service so the caller must fill them. Each ServicoTSNFCe
 * method flattens its request object into ordered key/value pairs, with the online ones led by
 * Grupo and CNPJ. PostAsync then logs the request and HttpFiscal sends it. Replies either come
 * back as raw text or go through Tratar, where a RetornoBase subclass parses them.
 */
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MelvoLix.NFCe
{
    /// <summary>Where the NFC-e/SAT requests go: the local NeverStop server or the online service.</summary>
    public class AmbienteNFCe : AmbienteBase
    {
        /// <summary>
        /// Operations beyond those of AmbienteBase. Montar sets them from the same base as the
        /// others, so for the online environment they stay null until the caller sets them.
        /// </summary>
        public string UrlReenviar { get; set; }
        public string UrlImportarXml { get; set; }
        public string UrlConfigurar { get; set; }
    }

    public static class FactoryNFCe
    {
        /// <summary>Local NeverStop server: every operation goes to the address/port of the settings.</summary>
        public static AmbienteNFCe SelecionarAmbienteLocal(ParametroServicoNeverStop param, ModelosDocumentoFiscal modelo)
        {
            // Only the address is required: a null settings object or a blank address stops here
            // with a plain Exception, while a blank port just drops the port from the URL.
            if (param == null || string.IsNullOrWhiteSpace(param.Endereco))
                throw new Exception("Endereço do servidor NeverStop não informado.");
            // For NFCe with address srv and port 8080, the base after the http scheme is
            // srv:8080/nfce, so the send URL ends in /nfce/envia; without a port the base is
            // srv/nfce.
            var baseUrl = $"http://{param.Endereco}{(string.IsNullOrWhiteSpace(param.Porta) ? "" : ":" + param.Porta)}/{Rota(modelo)}";
            return Montar(param.TipoAmbiente, baseUrl);
        }

        /// <summary>The online service's address is not part of this code base: the caller must set the Url* members.</summary>
        public static AmbienteNFCe SelecionarAmbienteOnline(TiposAmbiente tipoAmbiente, ModelosDocumentoFiscal modelo)
            => Montar(tipoAmbiente, null);

        /// <summary>
        /// Every model other than NFCe is routed to the sat path.
        /// </summary>
        private static string Rota(ModelosDocumentoFiscal modelo) => modelo == ModelosDocumentoFiscal.NFCe ? "nfce" : "sat";

        /// <summary>
        /// A null base leaves every URL null, which makes HttpFiscal.PostAsync answer with a
        /// failure instead of sending anything.
        /// </summary>
        private static AmbienteNFCe Montar(TiposAmbiente tipo, string baseUrl) => new AmbienteNFCe
        {
            TipoAmbiente = tipo,
            UrlEnviar = baseUrl == null ? null : baseUrl + "/envia",
            UrlResolver = baseUrl == null ? null : baseUrl + "/resolve",
            UrlCancelar = baseUrl == null ? null : baseUrl + "/cancela",
            UrlImprimir = baseUrl == null ? null : baseUrl + "/imprime",
            UrlConsultar = baseUrl == null ? null : baseUrl + "/consulta",
            UrlReenviar = baseUrl == null ? null : baseUrl + "/reenvia",
            UrlImportarXml = baseUrl == null ? null : baseUrl + "/importaxml",
            UrlConfigurar = baseUrl == null ? null : baseUrl + "/configura",
        };
    }

    /// <summary>
    /// ConsultarAsync posts this as a field named campos holding the field names joined by commas,
    /// followed by the Filtro pairs and then the Parametros pairs as separate form fields.
    /// </summary>
    public class DadosConsultaLocalNFCe
    {
        public bool Offline { get; set; }
        public List<string> Campos { get; set; } = new List<string>();
        public List<KeyValuePair<string, string>> Filtro { get; set; } = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> Parametros { get; set; } = new List<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Common part of the online requests; Online always posts Grupo and CNPJ ahead of any other
    /// field.
    /// </summary>
    public class DadosOnlineNFCe
    {
        public string Grupo { get; set; }
        public string Cnpj { get; set; }
    }

    /// <summary>
    /// ConsultarOnlineAsync flattens Filtro into one field: each pair becomes key=value and the
    /// pairs are joined by semicolons.
    /// </summary>
    public class DadosConsultaOnlineNFCe : DadosOnlineNFCe
    {
        public List<KeyValuePair<string, string>> Filtro { get; set; } = new List<KeyValuePair<string, string>>();
        public List<string> Campos { get; set; } = new List<string>();
        public string Ordem { get; set; }
    }

    public class DadosEnvioNFCe : DadosOnlineNFCe
    {
        public string ConteudoTx2 { get; set; }
    }

    public class DadosImportacaoXMLNFCe : DadosOnlineNFCe
    {
        public string Arquivo { get; set; }
    }

    public class DadosAtualizacaoConfigNFCe : DadosOnlineNFCe
    {
        public string ComandoOuCampo { get; set; }
    }

    /// <summary>Reply of a resend: "status|motivo|chave|protocolo..." as the other replies.</summary>
    public class RetornoReenvioNFCe : RetornoBase
    {
        public string Chave { get; set; }
        public short? CodigoStatus { get; set; }
        public string MensagemStatus { get; set; }
        public string NumeroProtocolo { get; set; }
        public string NumeroLote { get; set; }

        /// <summary>
        /// Reads status, message, key and protocol by position. A missing position gives null, and
        /// a status that is not a valid short gives a null CodigoStatus. Sucesso is set true
        /// whatever status value the reply carries, so the outcome must be read from CodigoStatus.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores)
        {
            Sucesso = true;
            CodigoStatus = valores.Length > 0 && short.TryParse(valores[0], out var c) ? c : null;
            MensagemStatus = valores.ElementAtOrDefault(1);
            Chave = valores.ElementAtOrDefault(2);
            NumeroProtocolo = valores.ElementAtOrDefault(3);
        }
    }

    /// <summary>Reply of a configuration command: kept as given.</summary>
    public class RetornoAtualizacaoConfigNFCe : RetornoBase
    {
        /// <summary>
        /// Any reply that reaches this point counts as success; no field is read.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores) => Sucesso = true;
    }

    /// <summary>Client of the NFC-e/SAT sending service (local NeverStop server or online service), over HTTP form posts.</summary>
    public class ServicoTSNFCe : ServicoTSBase
    {
        public ServicoTSNFCe(ILogger logger) : base(logger) { }

        /// <summary>
        /// The caller's pairs are posted unchanged. A null ambiente gives a null URL, so the result
        /// is a failed response rather than an exception.
        /// </summary>
        public Task<SingleResponse<string>> EnviarAsync(AmbienteNFCe ambiente, List<KeyValuePair<string, string>> dados)
            => PostAsync("Enviar", ambiente, ambiente?.UrlEnviar, dados);

        public Task<SingleResponse<string>> ConsultarAsync(AmbienteNFCe ambiente, DadosConsultaLocalNFCe dados)
        {
            // Field order is campos first, then filters, then parameters. An empty Campos list
            // still sends campos with an empty value.
            var campos = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("campos", string.Join(",", dados.Campos)) };
            campos.AddRange(dados.Filtro);
            campos.AddRange(dados.Parametros);
            return PostAsync("Consultar", ambiente, ambiente?.UrlConsultar, campos);
        }

        /// <summary>
        /// Uses the same UrlConsultar as the local query but with the online field names. A Filtro
        /// of (a,1) and (b,2) is sent as the single Filtro value a=1;b=2.
        /// </summary>
        public Task<SingleResponse<string>> ConsultarOnlineAsync(AmbienteNFCe ambiente, DadosConsultaOnlineNFCe dados)
            => PostAsync("ConsultarOnline", ambiente, ambiente?.UrlConsultar, Online(dados,
                new KeyValuePair<string, string>("Filtro", string.Join(";", dados.Filtro.Select(f => f.Key + "=" + f.Value))),
                new KeyValuePair<string, string>("Campos", string.Join(",", dados.Campos)),
                new KeyValuePair<string, string>("Ordem", dados.Ordem)));

        /// <summary>
        /// The Tx2 content goes in the Arquivo field, and Tratar parses the text reply into a
        /// RetornoReenvioNFCe.
        /// </summary>
        public async Task<SingleResponse<RetornoReenvioNFCe>> ReenviarAsync(AmbienteNFCe ambiente, DadosEnvioNFCe dados)
            => Tratar<RetornoReenvioNFCe>(await PostAsync("Reenviar", ambiente, ambiente?.UrlReenviar, Online(dados, new KeyValuePair<string, string>("Arquivo", dados.ConteudoTx2))));

        /// <summary>
        /// The reply is not parsed: on success the reply text, and on failure the failure message,
        /// is handed to the ExecutionResponse.
        /// </summary>
        public async Task<ExecutionResponse> ImportarXmlAsync(AmbienteNFCe ambiente, DadosImportacaoXMLNFCe dados)
        {
            var resp = await PostAsync("ImportarXml", ambiente, ambiente?.UrlImportarXml, Online(dados, new KeyValuePair<string, string>("Arquivo", dados.Arquivo)));
            return resp.Success ? new ExecutionResponse(true, resp.Model) : new ExecutionResponse(false, resp.Message);
        }

        /// <summary>
        /// ComandoOuCampo is posted as Comando, and a successful reply is wrapped as given.
        /// </summary>
        public async Task<SingleResponse<RetornoAtualizacaoConfigNFCe>> AtualizarConfiguracoesSaaSAsync(AmbienteNFCe ambiente, DadosAtualizacaoConfigNFCe dados)
            => Tratar<RetornoAtualizacaoConfigNFCe>(await PostAsync("Configurar", ambiente, ambiente?.UrlConfigurar, Online(dados, new KeyValuePair<string, string>("Comando", dados.ComandoOuCampo))));

        /// <summary>
        /// Builds the online field list: Grupo and CNPJ first, then the extra pairs in the order
        /// passed.
        /// </summary>
        private static List<KeyValuePair<string, string>> Online(DadosOnlineNFCe dados, params KeyValuePair<string, string>[] outros)
        {
            var l = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Grupo", dados.Grupo), new KeyValuePair<string, string>("CNPJ", dados.Cnpj) };
            l.AddRange(outros);
            return l;
        }

        /// <summary>
        /// A transport or HTTP failure is passed on with its message and nothing is parsed.
        /// Otherwise the reply text is parsed into a new T, and Success follows the parsed Sucesso.
        /// Mensagem becomes the message only when Sucesso is false, and the parsed object is the
        /// model either way.
        /// </summary>
        internal static SingleResponse<T> Tratar<T>(SingleResponse<string> resp) where T : RetornoBase, new()
        {
            if (!resp.Success) return new SingleResponse<T>(false, resp.Message);
            var retorno = new T();
            retorno.TratarRetorno(resp.Model);
            return new SingleResponse<T>(retorno) { Success = retorno.Sucesso, Message = retorno.Sucesso ? null : retorno.Mensagem };
        }

        /// <summary>
        /// The request is logged only when there is a URL to send to. Its fields are shown as
        /// key=value joined by ampersands, without the encoding the actual body gets.
        /// </summary>
        private Task<SingleResponse<string>> PostAsync(string origem, AmbienteBase ambiente, string url, List<KeyValuePair<string, string>> dados)
        {
            if (!string.IsNullOrWhiteSpace(url)) RegistrarSolicitacao(origem, ambiente.Autorizacao, url, string.Join("&", dados.Select(d => d.Key + "=" + d.Value)));
            return HttpFiscal.PostAsync(Logger, origem, ambiente, url, dados);
        }

    }

    /// <summary>Form post to the fiscal sending services, with the Basic authorisation of the environment.</summary>
    internal static class HttpFiscal
    {
        /// <summary>
        /// A blank URL fails at once without a request. Each call uses its own HttpClient, disposed
        /// at the end, and sends Autorizacao as the Basic credential exactly as given. Null values
        /// are sent as empty strings. A non-success status returns the body as the failure message,
        /// and any exception is logged and turned into a failure that names the operation in
        /// origem.
        /// </summary>
        public static async Task<SingleResponse<string>> PostAsync(ILogger Logger, string origem, AmbienteBase ambiente, string url, List<KeyValuePair<string, string>> dados)
        {
            if (string.IsNullOrWhiteSpace(url))
                return new SingleResponse<string>(false, "Endereço do serviço fiscal não configurado.");
            try
            {
                using (var http = new HttpClient())
                {
                    if (!string.IsNullOrEmpty(ambiente.Autorizacao))
                        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", ambiente.Autorizacao);
                    var resp = await http.PostAsync(url, new FormUrlEncodedContent(dados.Select(d => new KeyValuePair<string, string>(d.Key, d.Value ?? ""))));
                    var texto = await resp.Content.ReadAsStringAsync();
                    return resp.IsSuccessStatusCode ? new SingleResponse<string>(texto) : new SingleResponse<string>(false, texto);
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                return new SingleResponse<string>(ex, $"Falha na comunicação com o serviço fiscal ({origem}).");
            }
        }
    }
}
