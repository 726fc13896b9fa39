/*
 * Talks to the NeverStop server only through files in a shared folder. NeverStop turns each
 * request into key=value lines and hands them to NeverStopUtil.EnviarAsync. That method writes
 * them as a uniquely named file under Envio, polls Resposta for a file of the same name for up to
 * 60 seconds, and returns its text. Callers parse that text, for example with
 * RetornoConsultaStatusNota. Nothing but the server path is kept between calls.
 */
using Consumer.CommonObjects.Responses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelvoLix.NFCe
{
    public class ConsultaChaveModel
    {
        public string Cnpj { get; set; }
        public string ChaveAcesso { get; set; }
    }

    /// <summary>Query of stored notes on the NeverStop server: fields wanted and filters (name, value).</summary>
    public class ConsultaNotaParam
    {
        public string Cnpj { get; set; }
        public string Campos { get; set; }
        /// <summary>
        /// Each pair becomes one extra name=value line after the fixed lines of a query.
        /// </summary>
        public List<KeyValuePair<string, string>> Filtros { get; set; } = new List<KeyValuePair<string, string>>();
    }

    /// <summary>Reply of a status query: "SITUACAO|motivo..." or "EXCEPTION|tipo|mensagem".</summary>
    public class RetornoConsultaStatusNota : RetornoBase
    {
        public string Status { get; set; }

        public RetornoConsultaStatusNota(string retorno) : base(retorno) { }

        protected override void TratarRetornoSucesso(string[] valores)
        {
            Status = valores[0].Trim();
            Mensagem = valores.ElementAtOrDefault(1);
            // Success depends only on a non-empty first field. Mensagem is null when the reply has
            // a single field.
            Sucesso = !string.IsNullOrEmpty(Status);
        }
    }

    /// <summary>
    /// Exchange with the NeverStop server through its shared folder: a request file is dropped in
    /// "Envio" and the reply with the same name is awaited in "Resposta".
    /// </summary>
    public class NeverStopUtil
    {
        /// <summary>
        /// Upper bound of each wait for a reply. With the 500 ms pause below, this allows about 120
        /// checks.
        /// </summary>
        public static readonly TimeSpan Espera = TimeSpan.FromSeconds(60);

        public async Task<SingleResponse<string>> EnviarAsync(string conteudo, string caminhoServidor)
        {
            try
            {
                // The base folder must already exist. Only its Envio subfolder is created.
                if (string.IsNullOrWhiteSpace(caminhoServidor) || !Directory.Exists(caminhoServidor))
                    return new SingleResponse<string>(false, $"Caminho do servidor NeverStop inválido: '{caminhoServidor}'.");
                // A new GUID without dashes gives each request its own name, and the reply is
                // matched to the request by that name.
                var nome = Guid.NewGuid().ToString("N") + ".txt";
                var envio = Path.Combine(caminhoServidor, "Envio");
                var resposta = Path.Combine(caminhoServidor, "Resposta", nome);
                Directory.CreateDirectory(envio);
                File.WriteAllText(Path.Combine(envio, nome), conteudo);
                // The deadline comes from the local clock, so a clock change during the wait
                // shortens or stretches it.
                var limite = DateTime.Now + Espera;
                while (DateTime.Now < limite)
                {
                    if (File.Exists(resposta))
                    {
                        var texto = File.ReadAllText(resposta);
                        File.Delete(resposta);
                        return new SingleResponse<string>(texto);
                    }
                    await Task.Delay(500);
                }
                // When the deadline passes, a failure is returned and the request file is left in
                // Envio.
                return new SingleResponse<string>(false, "O servidor NeverStop não respondeu no tempo esperado.");
            }
            catch (Exception ex)
            {
                // Any I/O error, such as a share that cannot be reached, becomes a failed response
                // instead of an exception.
                return new SingleResponse<string>(ex, "Falha na comunicação com o servidor NeverStop.");
            }
        }

        /// <summary>Splits a reply into its blocks (one per line) or, given a separator, into its fields.</summary>
        public string[] ProcessarResposta(string resposta, string separador = null)
        {
            // Null yields an empty array. Empty lines and fields are kept, unlike in
            // RetornoConsultaNFParser.
            if (resposta == null) return new string[0];
            return separador == null
                ? resposta.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                : resposta.Split(new[] { separador }, StringSplitOptions.None);
        }
    }

    /// <summary>Requests to the NeverStop server of the station (local or shared store).</summary>
    public class NeverStop
    {
        private readonly string caminhoServidor;

        public NeverStop(string caminhoServidor)
        {
            this.caminhoServidor = caminhoServidor;
        }

        /// <summary>
        /// Lines are joined with CRLF, and a fresh NeverStopUtil is used per call because it holds
        /// no state.
        /// </summary>
        private Task<SingleResponse<string>> EnviarAsync(params string[] linhas)
            => new NeverStopUtil().EnviarAsync(string.Join("\r\n", linhas), caminhoServidor);

        /// <summary>
        /// One filter (Status, 100) yields four lines: Comando, Cnpj, Campos and then Status=100.
        /// </summary>
        public Task<SingleResponse<string>> ConsultarAsync(ConsultaNotaParam param)
            => EnviarAsync(new[] { "Comando=Consultar", $"Cnpj={param.Cnpj}", $"Campos={param.Campos}" }
                .Concat(param.Filtros.Select(f => $"{f.Key}={f.Value}")).ToArray());

        public Task<SingleResponse<string>> CancelarNotaAsync(CancelamentoParam param)
            => EnviarAsync("Comando=Cancelar", $"Cnpj={param.Cnpj}", $"Chave={param.Chave}", $"Protocolo={param.Protocolo}",
                $"Justificativa={param.Justificativa}", $"FusoHorario={param.FusoHorario}");

        public async Task<Consumer.CommonObjects.Resultados.ResultadoOperacao> SolicitarImpressao(ConsultaChaveModel consulta)
        {
            var resp = await EnviarAsync("Comando=Imprimir", $"Cnpj={consulta.Cnpj}", $"Chave={consulta.ChaveAcesso}");
            // On success Mensagem holds the reply text, and on failure the error message.
            // InfoDados gets the reply model either way.
            return new Consumer.CommonObjects.Resultados.ResultadoOperacao(resp.Success) { Mensagem = resp.Success ? resp.Model : resp.Message, InfoDados = resp.Model };
        }

        /// <summary>Content of a stored note (formato "TEXTO", "XML"...); empty when the server gives none.</summary>
        public string SolicitarConteudoNota(ConsultaChaveModel consulta, string formato)
        {
            var conteudo = $"Comando=ConteudoNota\r\nCnpj={consulta.Cnpj}\r\nChave={consulta.ChaveAcesso}\r\nFormato={formato}";
            // Blocks the calling thread until a reply arrives or the 60 seconds run out.
            var resp = new NeverStopUtil().EnviarAsync(conteudo, caminhoServidor).GetAwaiter().GetResult();
            // Any failure, a timeout included, yields an empty string rather than an error.
            return resp.Success ? resp.Model : string.Empty;
        }
    }
}
