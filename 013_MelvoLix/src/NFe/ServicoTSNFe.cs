/*
 * Client of the online NF-e service, built from the same pieces as the NFC-e client: request
 * objects are flattened into form pairs led by Grupo and CNPJ, then logged and sent through
 * HttpFiscal.PostAsync. FactoryNFe sets only the environment type, so the caller must set every
 * URL before a call, or the request fails without being sent. Unlike the NFC-e client, Tratar here
 * returns the parsed RetornoBase itself and folds transport failures into it.
 */
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using MelvoLix.NFCe;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelvoLix.NFe
{
    /// <summary>Online NF-e service; its address is not part of this code base, so the caller sets the Url* members.</summary>
    public class AmbienteNFe : AmbienteBase
    {
        public string UrlConfigurar { get; set; }
    }

    public static class FactoryNFe
    {
        /// <summary>
        /// No URL is set; each Url* member stays null until the caller fills it.
        /// </summary>
        public static AmbienteNFe Selecionar(TiposAmbiente tipoAmbiente) => new AmbienteNFe { TipoAmbiente = tipoAmbiente };
    }

    /// <summary>
    /// ImprimirAsync sends this as its numeric value: 0 for Arquivo, 1 for MemoryStream.
    /// </summary>
    public enum TiposRetornoImpressao : byte
    {
        Arquivo,
        MemoryStream
    }

    public class DadosNFe
    {
        public string Grupo { get; set; }
        public string Cnpj { get; set; }
        /// <summary>
        /// Builds the posted fields: Grupo and CNPJ first, then the extra pairs in the order given.
        /// </summary>
        internal List<KeyValuePair<string, string>> Campos(params KeyValuePair<string, string>[] outros)
        {
            var l = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Grupo", Grupo), new KeyValuePair<string, string>("CNPJ", Cnpj) };
            l.AddRange(outros);
            return l;
        }
    }

    public class DadosEnvioNFe : DadosNFe { public string ConteudoTx2 { get; set; } }
    public class DadosConsultaNFe : DadosNFe
    {
        public List<KeyValuePair<string, string>> Filtro { get; set; } = new List<KeyValuePair<string, string>>();
        public List<string> Campos { get; set; } = new List<string>();
        public string Ordem { get; set; }
        /// <summary>
        /// ConsultarAsync posts this as its decimal text.
        /// </summary>
        public int Origem { get; set; }
    }
    public class DadosImpressaoNFe : DadosNFe
    {
        public string ChaveNota { get; set; }
        public TiposRetornoImpressao Url { get; set; }
    }
    public class DadosResolucaoNFe : DadosNFe { public string ChaveNota { get; set; } }
    public class DadosCancelamentoNFe : DadosNFe
    {
        public string ChaveNota { get; set; }
        public string Justificativa { get; set; }
    }
    /// <summary>
    /// ConfigurarAsync sends all entries in one Comando field, joined by CR LF line breaks.
    /// </summary>
    public class DadosModoNFe : DadosNFe { public List<string> ComandoOuCampo { get; set; } = new List<string>(); }

    /// <summary>Replies of the NF-e service: "cStat|xMotivo|..." or "EXCEPTION|tipo|mensagem".</summary>
    public class RetornoStatusNFe : RetornoBase
    {
        public string Chave { get; set; }
        public short? CodigoStatus { get; set; }
        public long? ProtocoloAutorizacao { get; set; }

        /// <summary>
        /// Reads status, message, key and protocol by position. A missing or non-numeric status or
        /// protocol becomes null, and Sucesso is set true whatever the status value is.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores)
        {
            CodigoStatus = short.TryParse(valores.ElementAtOrDefault(0), out var c) ? c : null;
            Mensagem = valores.ElementAtOrDefault(1);
            Chave = valores.ElementAtOrDefault(2);
            ProtocoloAutorizacao = long.TryParse(valores.ElementAtOrDefault(3), out var p) ? p : null;
            Sucesso = true;
        }
    }

    public class RetornoResolucaoNFe : RetornoStatusNFe { }
    public class RetornoCancelamentoNFe : RetornoStatusNFe
    {
        public string Evento { get; set; }
        /// <summary>
        /// Another name for Chave: both read and write the same value.
        /// </summary>
        public string ChaveAcesso { get => Chave; set => Chave = value; }
    }
    public class RetornoImpressaoNFe : RetornoBase
    {
        public string InfoDados { get; set; }
        /// <summary>
        /// Keeps the reply fields rejoined with a pipe rather than reading them by position.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores)
        {
            InfoDados = string.Join("|", valores);
            Sucesso = true;
        }
    }

    public class ServicoTSNFe : ServicoTSBase
    {
        public ServicoTSNFe(ILogger logger) : base(logger) { }

        /// <summary>
        /// ambiente must not be null here, because its URL is read without the null check the NFC-e
        /// client has.
        /// </summary>
        public Task<SingleResponse<string>> EnviarAsync(AmbienteNFe ambiente, DadosEnvioNFe dados)
            => Post("Enviar", ambiente, ambiente.UrlEnviar, dados.Campos(new KeyValuePair<string, string>("Arquivo", dados.ConteudoTx2)));

        /// <summary>
        /// A Filtro of (a,1) and (b,2) becomes the single Filtro value a=1;b=2, and Origem is sent
        /// as its number.
        /// </summary>
        public Task<SingleResponse<string>> ConsultarAsync(AmbienteNFe ambiente, DadosConsultaNFe dados)
            => Post("Consultar", ambiente, ambiente.UrlConsultar, dados.Campos(
                new KeyValuePair<string, string>("Filtro", string.Join(";", dados.Filtro.Select(f => f.Key + "=" + f.Value))),
                new KeyValuePair<string, string>("Campos", string.Join(",", dados.Campos)),
                new KeyValuePair<string, string>("Ordem", dados.Ordem),
                new KeyValuePair<string, string>("Origem", dados.Origem.ToString())));

        /// <summary>
        /// The print mode goes as the byte value of dados.Url, and the reply is kept as text in
        /// InfoDados.
        /// </summary>
        public async Task<RetornoImpressaoNFe> ImprimirAsync(AmbienteNFe ambiente, DadosImpressaoNFe dados)
            => Tratar<RetornoImpressaoNFe>(await Post("Imprimir", ambiente, ambiente.UrlImprimir, dados.Campos(new KeyValuePair<string, string>("ChaveNota", dados.ChaveNota), new KeyValuePair<string, string>("Url", ((byte)dados.Url).ToString()))));

        public async Task<RetornoResolucaoNFe> ResolverAsync(AmbienteNFe ambiente, DadosResolucaoNFe dados)
            => Tratar<RetornoResolucaoNFe>(await Post("Resolver", ambiente, ambiente.UrlResolver, dados.Campos(new KeyValuePair<string, string>("ChaveNota", dados.ChaveNota))));

        public async Task<RetornoCancelamentoNFe> CancelarAsync(AmbienteNFe ambiente, DadosCancelamentoNFe dados)
            => Tratar<RetornoCancelamentoNFe>(await Post("Cancelar", ambiente, ambiente.UrlCancelar, dados.Campos(new KeyValuePair<string, string>("ChaveNota", dados.ChaveNota), new KeyValuePair<string, string>("Justificativa", dados.Justificativa))));

        /// <summary>
        /// The reply is not parsed: success passes the reply text, and failure the message, to the
        /// ExecutionResponse.
        /// </summary>
        public async Task<ExecutionResponse> ConfigurarAsync(AmbienteNFe ambiente, DadosModoNFe dados)
        {
            var resp = await Post("Configurar", ambiente, ambiente.UrlConfigurar, dados.Campos(new KeyValuePair<string, string>("Comando", string.Join("\r\n", dados.ComandoOuCampo))));
            return resp.Success ? new ExecutionResponse(true, resp.Model) : new ExecutionResponse(false, resp.Message);
        }

        /// <summary>
        /// Always returns a T. After a failed post it carries Sucesso false, the failure message,
        /// and the failed response's model as MensagemOriginal; otherwise the reply text is parsed.
        /// </summary>
        private static T Tratar<T>(SingleResponse<string> resp) where T : RetornoBase, new()
        {
            var retorno = new T();
            if (resp.Success) retorno.TratarRetorno(resp.Model);
            else { retorno.Sucesso = false; retorno.Mensagem = resp.Message; retorno.MensagemOriginal = resp.Model; }
            return retorno;
        }

        /// <summary>
        /// Logs only when a URL is set, showing the fields as unencoded key=value pairs, then hands
        /// the sending to HttpFiscal.
        /// </summary>
        private Task<SingleResponse<string>> Post(string origem, AmbienteNFe ambiente, string url, List<KeyValuePair<string, string>> dados)
        {
            if (!string.IsNullOrWhiteSpace(url)) RegistrarSolicitacao(origem, ambiente.Autorizacao, url, string.Join("&", dados.Select(d => d.Key + "=" + d.Value)));
            return HttpFiscal.PostAsync(Logger, origem, ambiente, url, dados);
        }
    }
}
