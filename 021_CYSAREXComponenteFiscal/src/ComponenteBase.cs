using CALVONO.Common;
using CALVONO.Common.Fiscal;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using MelvoLix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace CYSAREX.Componente.Fiscal
{
    /// <summary>
    /// What the NF-e and NFC-e components share: the document holding the last reply, and the
    /// reading of the authority's replies and of the component's log folders.
    /// </summary>
    public abstract class ComponenteBase
    {
        /// <summary>
        /// Code of a note that never reached the authority; CupomFiscalHelper reads it as not verified.
        /// </summary>
        public const short CodigoNaoTransmitida = 8880;

        /// <summary>Lot codes (received, processed, event lot processed): the note's own status sits in its protocol.</summary>
        private static readonly string[] StatusLote = { "103", "104", "128" };

        /// <summary>Statuses of a key the authority knows: authorized, cancelled, denied.</summary>
        private static readonly short[] StatusChaveExistente = { 100, 101, 110, 150, 151, 301, 302, 303 };

        private static readonly Dictionary<string, string> CodigosUF = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "RO", "11" }, { "AC", "12" }, { "AM", "13" }, { "RR", "14" }, { "PA", "15" }, { "AP", "16" }, { "TO", "17" },
            { "MA", "21" }, { "PI", "22" }, { "CE", "23" }, { "RN", "24" }, { "PB", "25" }, { "PE", "26" }, { "AL", "27" },
            { "SE", "28" }, { "BA", "29" }, { "MG", "31" }, { "ES", "32" }, { "RJ", "33" }, { "SP", "35" }, { "PR", "41" },
            { "SC", "42" }, { "RS", "43" }, { "MS", "50" }, { "MT", "51" }, { "GO", "52" }, { "DF", "53" }
        };

        protected ILogger Logger { get; }

        /// <summary>Last reply of the component; the callers read it after each operation.</summary>
        public XmlDocument xDoc;

        protected ComponenteBase(ILogger logger)
        {
            Logger = logger;
            xDoc = new XmlDocument();
        }

        /// <summary>
        /// The certificate names listed by the component, "|"-separated.
        /// </summary>
        protected string[] SepararCertificados(string lista)
        {
            return (lista ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Trim()).Where(r => r != "").ToArray();
        }

        /// <summary>
        /// The 44-digit key of a note's XML: the Id of infNFe without its "NFe" prefix, else the
        /// first chNFe; "" when neither is there.
        /// </summary>
        protected string RetornaChaveNF(string xml)
        {
            var doc = XDocument.Parse(xml);
            var id = doc.Descendants().Where(e => e.Name.LocalName == "infNFe")
                .Select(e => (string)e.Attribute("Id")).FirstOrDefault(v => !string.IsNullOrEmpty(v));
            if (id != null)
                return id.StartsWith("NFe") ? id.Substring(3) : id;

            return doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "chNFe")?.Value.Trim() ?? "";
        }

        /// <summary>
        /// [cStat, xMotivo] of a reply. The reply's own status is the root's; when that is a lot code
        /// (103, 104, 128) the note's or event's protocol (infProt, infEvento) carries the status
        /// that counts. A reply without cStat gives two empty strings.
        /// </summary>
        protected string[] RetornaCodigoStatusSefaz(string xml)
        {
            var raiz = XDocument.Parse(xml).Root;
            var grupo = raiz.Elements().Any(e => e.Name.LocalName == "cStat") ? raiz : null;

            if (grupo == null || StatusLote.Contains(Filho(grupo, "cStat")))
            {
                var protocolo = raiz.Descendants()
                    .FirstOrDefault(e => (e.Name.LocalName == "infProt" || e.Name.LocalName == "infEvento") && e.Elements().Any(c => c.Name.LocalName == "cStat"));
                grupo = protocolo ?? grupo ?? raiz.Descendants().FirstOrDefault(e => e.Name.LocalName == "cStat")?.Parent;
            }

            return new[] { Filho(grupo, "cStat"), Filho(grupo, "xMotivo") };
        }

        private static string Filho(XElement grupo, string nome)
        {
            return grupo?.Elements().FirstOrDefault(e => e.Name.LocalName == nome)?.Value.Trim() ?? "";
        }

        /// <summary>
        /// Keeps a valid "±hh:mm" time zone; anything else is replaced by the system's offset at
        /// the event's instant.
        /// </summary>
        protected string ObterFusoHorarioValido(string fusoHorario, DateTime data)
        {
            var fuso = (fusoHorario ?? "").Trim();
            if (Regex.IsMatch(fuso, @"^[+-](0\d|1[0-4]):[0-5]\d$"))
                return fuso;

            return new FusoHorarioHelper().ObterFusoSistemaOperacional(data);
        }

        /// <summary>
        /// True when the exception, or one inside it, tells that the authority could not be reached:
        /// a network or timeout error, or a component message about timeout or connection.
        /// </summary>
        protected bool EhFalhaComunicacao(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is WebException || e is SocketException || e is TimeoutException)
                    return true;

                var mensagem = (e.Message ?? "").ToLowerInvariant();
                if (new[] { "timeout", "time out", "timed out", "tempo limite", "conex", "comunica", "socket" }.Any(mensagem.Contains))
                    return true;
            }
            return false;
        }

        /// <summary>Service paused for a moment (108) or with no forecast (109).</summary>
        protected bool SefazIndisponivel(string cStat)
        {
            return short.TryParse(cStat, out var codigo) &&
                   (codigo == (short)RetornosStatusSefaz.ServicoParalisadoMomentaneo || codigo == (short)RetornosStatusSefaz.ServicoParalisadoSemPrevisao);
        }

        /// <summary>Rejected as a duplicate: the same note (204) or the same number under another key (539).</summary>
        protected bool RejeitadoPorDuplicidade(string cStat)
        {
            return short.TryParse(cStat, out var codigo) && (codigo == (short)RetornosStatusSefaz.DuplicidadeNFe || codigo == 539);
        }

        /// <summary>
        /// After a duplicate rejection: queries the key (the query's reply goes into xDoc) and, when
        /// the note is authorized or cancelled, generates its recipient XML from that reply.
        /// </summary>
        protected void AdotarSituacaoRealAposDuplicidade(string chave, Func<string, SingleResponse<string>> consultar, Func<string, string, SingleResponse<string>> gerarXmlDestinatario)
        {
            try
            {
                var consulta = consultar(chave);
                if (consulta == null || !consulta.Success)
                {
                    Logger?.WriteError($"Duplicidade: não foi possível consultar a situação da nota {chave}. {consulta?.ErrorMessage}");
                    return;
                }

                var status = RetornaCodigoStatusSefaz(consulta.Model);
                Logger?.WriteInfo($"Duplicidade: situação real da nota {chave}: {status[0]} - {status[1]}");
                if (short.TryParse(status[0], out var codigo) && new short[] { 100, 101, 150, 151 }.Contains(codigo))
                {
                    gerarXmlDestinatario(chave, consulta.Model);
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }
        }

        /// <summary>
        /// Path of the sent note's XML in the component's log folder: among the .xml files whose
        /// name holds the key and that hold an NFe, the one whose signature digest is the digVal of
        /// the query's protocol; without a digVal, the newest. "" when there is none.
        /// </summary>
        protected string LocalizarEnvioAutorizado(string diretorio, string chave, string retornoConsulta, out string digestConsulta, out int candidatos)
        {
            digestConsulta = null;
            candidatos = 0;
            try
            {
                digestConsulta = XDocument.Parse(retornoConsulta).Descendants().FirstOrDefault(e => e.Name.LocalName == "digVal")?.Value.Trim();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }

            if (string.IsNullOrEmpty(chave) || string.IsNullOrEmpty(diretorio) || !Directory.Exists(diretorio))
                return "";

            var envios = new List<KeyValuePair<FileInfo, string>>();
            foreach (var arquivo in new DirectoryInfo(diretorio).GetFiles("*.xml").Where(f => f.Name.Contains(chave)).OrderByDescending(f => f.LastWriteTime))
            {
                try
                {
                    var doc = XDocument.Load(arquivo.FullName);
                    if (!doc.Descendants().Any(e => e.Name.LocalName == "NFe"))
                        continue;

                    envios.Add(new KeyValuePair<FileInfo, string>(arquivo, doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "DigestValue")?.Value.Trim()));
                }
                catch (Exception ex)
                {
                    Logger?.WriteInfo($"Arquivo de log ignorado ({arquivo.Name}): {ex.Message}");
                }
            }

            candidatos = envios.Count;
            var digest = digestConsulta;
            var escolhido = string.IsNullOrEmpty(digest) ? envios.FirstOrDefault() : envios.FirstOrDefault(r => r.Value == digest);
            return escolhido.Key?.FullName ?? "";
        }

        protected string MontarMensagemEnvioNaoLocalizado(string chave, string diretorio, string digestConsulta, int candidatos)
        {
            return $"Não foi localizado o XML de envio da nota {chave} na pasta '{diretorio}': " +
                   (candidatos == 0
                       ? "nenhum arquivo de envio com esta chave."
                       : $"{candidatos} arquivo(s) de envio com esta chave, nenhum com o digest {digestConsulta} da autorização.");
        }

        /// <summary>
        /// The component's reply from its first '&lt;' on, without the trailing NULs of the COM
        /// string; an empty reply or one with no XML throws.
        /// </summary>
        protected string SanitizarXmlComponente(string xml, string operacao)
        {
            if (string.IsNullOrWhiteSpace(xml))
                throw new ResponseException($"O componente não retornou conteúdo na {operacao}.");

            var inicio = xml.IndexOf('<');
            if (inicio < 0)
                throw new ResponseException($"Retorno inválido do componente na {operacao}: {xml}");

            return xml.Substring(inicio).TrimEnd('\0').Trim();
        }

        /// <summary>Newest file of the folder whose name holds the given part; "" when there is none.</summary>
        protected string EncontrarArquivoMaisRecente(string diretorio, string parteNome)
        {
            if (string.IsNullOrEmpty(diretorio) || !Directory.Exists(diretorio))
                return "";

            return new DirectoryInfo(diretorio).GetFiles().Where(f => f.Name.Contains(parteNome))
                .OrderByDescending(f => f.LastWriteTime).FirstOrDefault()?.FullName ?? "";
        }

        /// <summary>IBGE code of the state ("35" for SP); "" for an unknown UF.</summary>
        protected string RetornarCodigoUF(string uf)
        {
            return uf != null && CodigosUF.TryGetValue(uf.Trim(), out var codigo) ? codigo : "";
        }

        /// <summary>
        /// Recomposes the key for each emission type in turn and queries it. A key the authority
        /// knows ends the search (Encontrada). A query that could not be made ends it as
        /// SemCertificado. NaoEncontrada needs every key tried answered 217; any other answer
        /// leaves FalhaNaConsulta, and keys that cannot be composed leave Inconclusiva.
        /// </summary>
        protected ResultadoLocalizacaoChave LocalizarChaveRecomposta(ComposicaoChaveAcessoParam param, int[] tiposEmissao,
            Func<string, SingleResponse<string>> consultar, string prefixoErro)
        {
            var resultado = new ResultadoLocalizacaoChave();
            var naoConsta = 0;
            var falha = false;

            foreach (var tipoEmissao in tiposEmissao)
            {
                param.TipoEmissao = tipoEmissao;
                var chave = ChaveAcessoNF.Montar(param);
                if (chave == "")
                {
                    resultado.Motivo = "Os dados gravados não permitem recompor a chave de acesso.";
                    continue;
                }

                var consulta = consultar(chave);
                if (consulta == null || !consulta.Success)
                {
                    var mensagem = consulta?.ErrorMessage ?? consulta?.Message ?? "";
                    resultado.Situacao = SituacoesLocalizacaoChave.SemCertificado;
                    resultado.Motivo = !string.IsNullOrEmpty(prefixoErro) && mensagem.StartsWith(prefixoErro) ? mensagem.Substring(prefixoErro.Length) : mensagem;
                    return resultado;
                }

                var status = RetornaCodigoStatusSefaz(consulta.Model);
                short.TryParse(status[0], out var codigo);
                if (StatusChaveExistente.Contains(codigo))
                {
                    resultado.Situacao = SituacoesLocalizacaoChave.Encontrada;
                    resultado.Chave = chave;
                    resultado.Motivo = status[1];
                    return resultado;
                }

                if (codigo == (short)RetornosStatusSefaz.NaoConstaNaBaseSefaz)
                {
                    naoConsta++;
                    continue;
                }

                falha = true;
                resultado.Motivo = $"{status[0]} - {status[1]}";
            }

            if (falha)
                resultado.Situacao = SituacoesLocalizacaoChave.FalhaNaConsulta;
            else if (naoConsta > 0 && naoConsta == tiposEmissao.Length)
                resultado.Situacao = SituacoesLocalizacaoChave.NaoEncontrada;

            return resultado;
        }

        /// <summary>
        /// Reply for a note that failed before its transmission (conversion, signing): the key
        /// known so far, code 8880 and the reason.
        /// </summary>
        public static string MontarRetornoNaoTransmitida(string chave, string mensagem)
        {
            return $"<retEnv><chNFe>{SecurityElement.Escape(chave ?? "")}</chNFe><cStat>{CodigoNaoTransmitida}</cStat>" +
                   $"<xMotivo>Nota não transmitida: {SecurityElement.Escape(mensagem ?? "")}</xMotivo></retEnv>";
        }

        /// <summary>
        /// Whether the state asks for the technical contact group (ZD) in this environment.
        /// </summary>
        protected bool InformarDadosResponsavelTecnico(string uf, TiposAmbiente ambiente)
        {
            var regra = ResponsavelTecnicoService.VerificarObrigatoriedadeResponsavel(uf);
            return regra != null && regra.RequerGrupoZD && !(ambiente == TiposAmbiente.Producao && regra.SomenteHomologacao);
        }
    }
}
