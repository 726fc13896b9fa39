/*
 * Wraps an spdNFCeX component to issue, query, cancel, void, print and distribute NFC-e receipts,
 * and most public operations catch exceptions and return a response object instead. Inicializar
 * must run first: it creates the shared xDoc and applies configuration. After that, most
 * operations load the tax authority's latest XML reply into xDoc, and EmitirNFCe,
 * AutorizarEmContingencia and InutilizarNF return that document as their model. EmitirNFCe drives
 * the main path: convert the tx2 text to XML, sign it and send it. On a communication failure or
 * an unavailable service it retries, queries the real status, or rebuilds the receipt as offline
 * contingency (tpEmis 9) and saves it to disk for AutorizarEmContingencia and the print, PDF and
 * preview methods to read back through ReadFile.
 */
using Consumer.CommonObjects.Responses;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using CALVONO.Common;
using MelvoLix;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using ResultadoOperacao = Consumer.CommonObjects.Resultados.ResultadoOperacao;
using Consumer.Common;
using NFCeX;
using NFCeDataSetX;

namespace CYSAREX.Componente.Fiscal.NFCe
{
	/// <summary>
	/// Logger, xDoc and the helpers used below, such as RetornaChaveNF, RetornaCodigoStatusSefaz
	/// and LocalizarEnvioAutorizado, are inherited from ComponenteBase.
	/// </summary>
	public class ComponenteNFCe : ComponenteBase
	{
		/// <summary>
		/// Every setting written in CarregarConfig lives on this component, so a change made
		/// through this public field affects all later calls.
		/// </summary>
		public spdNFCeX NFCe;
		private spdNFCeDataSetX NFCeDataSet;
		/// <summary>
		/// CNPJ passed to ConfigurarSoftwareHouse in LoadConfig, kept apart from the emitter CNPJ
		/// read from configuration.
		/// </summary>
		private readonly string cnpjConsumer;
		/// <summary>
		/// Set by CarregarConfig; when true, EmitirNFCe builds every permitted emission as offline
		/// contingency without trying to send first.
		/// </summary>
		private bool emitirNFCeEmContingencia;

		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

		[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
		private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		/// <summary>
		/// Prefix placed before most response and log messages built in this class.
		/// </summary>
		private readonly string descricaoTS = "Componente NFCe TS. ";

		/// <summary>
		/// Only takes the already created component instances from the parameter object; nothing is
		/// configured here, so Inicializar must be called before any operation that uses xDoc or
		/// the settings.
		/// </summary>
		public ComponenteNFCe(ParametroServicoComponenteNFCe param, Consumer.CommonObjects.Logging.ILogger logger) : base(logger)
		{
			NFCe = param.NFCe;
			NFCeDataSet = param.NFCeDataSet;
			cnpjConsumer = param.CnpjConsumer;
		}

		/// <summary>
		/// Any failure, including a missing configuration key, comes back as a failed
		/// ExecutionResponse carrying the innermost exception message rather than being thrown.
		/// </summary>
		public IExecutionResponse Inicializar(Dictionary<string, string> dadosConfig)
		{
			try
			{
				// xDoc has to exist before any other method runs, since nearly every operation
				// loads its reply into it.
				xDoc = new XmlDocument();
				Logger?.WriteInfo("Inicializando o componente NFCe");
				LoadConfig(dadosConfig);
                return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new ExecutionResponse(ex, $"{descricaoTS}Ocorreu um erro ao inicializar o componente. Verifique se o componente está instalado, reinicie o CONSUMER e tente novamente! Erro: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Copies the configuration dictionary onto the component. The dictionary indexer throws
		/// KeyNotFoundException for an absent key, so every key read below must be present; the
		/// exception reaches Inicializar's catch and leaves the component partly configured.
		/// </summary>
		private void CarregarConfig(Dictionary<string, string> dadosConfig)
		{
            Logger?.WriteInfo("Carregando configuração");

			NFCe.DiretorioTemplates = @"C:\Program Files\GalroNix\NFCe\Arquivos\Templates\";
			NFCe.DiretorioEsquemas = @"C:\Program Files\GalroNix\NFCe\Arquivos\Esquemas\";
			// Error and normal logs are set to the same folder here, so lookups through
			// DiretorioLog and DiretorioLogErro search the same files unless a loaded
			// configuration file changes them.
			NFCe.DiretorioLogErro = PathHelper.AppDataFolder + "\\Logs\\Fiscal\\LogsNFCe\\";
			NFCe.DiretorioLog = PathHelper.AppDataFolder + "\\Logs\\Fiscal\\LogsNFCe\\";
			// Default destination folder, replaced below when configuration supplies a non-empty
			// one. ReadFile and the Gravar methods append names to it with no separator, so it has
			// to end with one.
			NFCe.DiretorioXmlDestinatario = PathHelper.XMLDestinatarioNFCeFolder;
			NFCe.ArquivoServidoresHom = @"C:\Program Files\GalroNix\NFCe\Arquivos\nfceServidoresHom.ini";
			NFCe.ArquivoServidoresProd = @"C:\Program Files\GalroNix\NFCe\Arquivos\nfceServidoresProd.ini";
			// The ?? fallback applies only when the key exists with a null value; an absent key
			// throws before it. Example: a value of bobina.rtm gives <templates>danfce\bobina.rtm.
			NFCe.ModeloDanfce = $@"{NFCe.DiretorioTemplates}danfce\{(dadosConfig["ModeloImpressaoNFCe"] ?? "retrato.rtm")}";
			NFCe.AtualizarArquivoServidores = true;
			NFCe.DiretorioLicense = PathHelper.AppDataFolder;
			NFCe.HttpLibs = dadosConfig["HttpLibsRecursos"];
			NFCe.TimeOut = dadosConfig["TimeOut"].ToInt16();
			NFCe.NomeCertificado = dadosConfig["NomeCertificado"];
			// Only the digits are kept, so a CNPJ formatted with dots, slash and dash is reduced
			// to its bare digits.
			NFCe.CNPJ = dadosConfig["CNPJ"].RetornaNumerosApenas();
			NFCe.UF = dadosConfig["UF"];
			// The integer value is cast straight to the enum with no range check.
			NFCe.Ambiente = (AmbienteKindNFCe)dadosConfig["Ambiente"].ToInt32();
			NFCe.IdTokenNFCe = dadosConfig["CscId"];
			NFCe.TokenNFCe = dadosConfig["CscToken"];

			if (dadosConfig["DiretorioXmlDestinatarioNFCe"].ToStringOrEmptyString() != "")
			{
				NFCe.DiretorioXmlDestinatario = dadosConfig["DiretorioXmlDestinatarioNFCe"];
			}
			if (dadosConfig["DiretorioLogoNFCe"].ToStringOrEmptyString() != "")
			{
				NFCe.LogotipoEmitente = dadosConfig["DiretorioLogoNFCe"];
			}
			NFCe.QtdeCopias = dadosConfig["QtdeCopiasNFCe"].ToInt16();
			NFCe.ExibirDetalhamento = dadosConfig["ExibirDetalhesNFCe"].ToInt16().ToBoolean();
			NFCe.ExibirAcrescimoEDesconto = dadosConfig["ExibirDescAcresItemNFCe"].ToInt16().ToBoolean();
			// Packs three print options into one semicolon-separated string, for example
			// QRCodeLateral=1;MarginLeft=5;MarginTop=0, with the raw configuration values inserted
			// unchanged.
			NFCe.ParamsAvancados = $"QRCodeLateral={dadosConfig["ExibirQrCodeLateralNFCe"]};MarginLeft={dadosConfig["MargemEsquerdaNFCe"]};MarginTop={dadosConfig["MargemTopoNFCe"]}";
            // Contingência (tpEmis 9) só é permitida em Homologação.
            emitirNFCeEmContingencia = NFCe.Ambiente == AmbienteKindNFCe.akHomologacao && dadosConfig["EmitirNFCeEmContingencia"].ToInt16().ToBoolean();
            // Runs last so that a debug configuration file, when enabled, can override everything
            // set above.
            VerificaLoadArquivoConfig();
		}

		/// <summary>
		/// Asks the component for the installed certificates as one '|' separated string and splits
		/// it with SepararCertificados; an empty list is still a successful response and is only
		/// logged.
		/// </summary>
		public SingleResponse<string[]> RetornaListaCertificados()
		{
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Realizando a consulta de certificados");
                var retorno = SepararCertificados(NFCe.ListarCertificados("|"));
                if (retorno.Length == 0)
                    Logger?.WriteInfo("Componente NFCe - Nenhum certificado encontrado no repositório do Windows desta estação");
				return new SingleResponse<string[]> { Message = $"{descricaoTS}Consulta de certificados realizada", Model = retorno };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string[]> { Success = false, Message = $"{descricaoTS}Ocorreu um erro ao realizar a consulta de certificados: {ex.GetInnerMostExceptionMessage()}", Model = null };
			}
		}

		/// <summary>
		/// Builds the path by plain concatenation: destination folder, then \ContingenciaNFCe\ when
		/// contingency is set, then name, suffix and .xml. Example: key K with suffix -nfce gives
		/// &lt;dir&gt;K-nfce.xml; with contingency and -nfce-contingencia it points at the file
		/// GravarXmlContingenciaNFCe writes. Loading replaces the shared xDoc. A missing file
		/// throws to the caller, because nothing here catches.
		/// </summary>
		public string ReadFile(string Arquivo, string extencao, bool contingencia = false)
		{
			string xml = NFCe.DiretorioXmlDestinatario + (contingencia ? "\\ContingenciaNFCe\\" : "") + Arquivo + extencao + ".xml";
			xDoc.Load(xml);
			return xDoc.InnerXml;
		}

		/// <summary>
		/// Sets the software house identity first, then the remaining settings. Exceptions
		/// propagate, and Inicializar is the caller that turns them into a response.
		/// </summary>
		public void LoadConfig(Dictionary<string, string> dadosConfig)
		{
			Logger?.WriteInfo($"Configurando SoftwareHouse");
			NFCe.ConfigurarSoftwareHouse(cnpjConsumer, "SOFTWARE_HOUSE_TOKEN");

			CarregarConfig(dadosConfig);
		}

		/// <summary>
		/// Returns the raw service-status reply as the model without touching xDoc;
		/// ConsultarStatusServicoSefaz parses its cStat.
		/// </summary>
		public SingleResponse<string> RetornaStatusSefaz()
		{
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Realizando a consulta do Status Sefaz");
                var retorno = NFCe.StatusDoServico();
				return new SingleResponse<string> { Message = $"{descricaoTS}Consulta status Sefaz realizada", Model = retorno };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao realizar a consulta do Status Sefaz: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Returns the signed XML as the model and leaves xDoc as it was.
		/// </summary>
		public SingleResponse<string> AssinaXmlNota(string xmlNFCe)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Aassinando XML da nota");
                xmlNFCe = NFCe.AssinarNota(xmlNFCe);
				return new SingleResponse<string> { Message = $"{descricaoTS}Assinatura xml nota realizada", Model = xmlNFCe };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao assinar XML da nota: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Sends one signed receipt synchronously with the fixed batch id 0001 and loads the reply
		/// into xDoc, where ConsultarRecibo later looks for nRec. On any exception the response
		/// still carries a RetornoEnvioNF with FalhaComunicacao set by EhFalhaComunicacao.
		/// EmitirNFCe reads that flag to choose between retrying, contingency and giving up.
		/// </summary>
		public SingleResponse<RetornoEnvioNF> EnviarNFCe(string xmlNFCe)
		{
            var falhaComunicacao = false;

			try
			{
				Logger?.WriteInfo($"Componente NFCe - Emitindo a nota");
                var xmlRetorno = ((IspdNFCeX)NFCe).EnviarNFSincrono("0001", xmlNFCe, false);
				// A reply that is not well-formed XML makes LoadXml throw, so the call is then
				// reported through the catch below.
				xDoc.LoadXml(xmlRetorno);
				return new SingleResponse<RetornoEnvioNF> { Message = $"{descricaoTS}Emissão da nota realizada", Model = new RetornoEnvioNF() { XmlRetornoEnvio = xmlRetorno, FalhaComunicacao = falhaComunicacao } };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                // Tenta identificar um erro de comunicação
                falhaComunicacao = EhFalhaComunicacao(ex);
                return new SingleResponse<RetornoEnvioNF>() { Success = false, ErrorMessage = $"{descricaoTS}Ocorreu um erro ao emitir a nota: {ex.GetInnerMostExceptionMessage()}", Model = new RetornoEnvioNF() { FalhaComunicacao = falhaComunicacao, XmlRetornoEnvio = null } };
			}
		}

        /// <summary>
        /// Reduces the status query to its numeric cStat. It returns null when the query fails, the
        /// model is empty, or the first field from RetornaCodigoStatusSefaz is not a number.
        /// Example: a reply with cStat 107 yields 107, which EmitirNFCe treats as the service
        /// running.
        /// </summary>
        private short? ConsultarStatusServicoSefaz()
        {
            try
            {
                var retorno = RetornaStatusSefaz();
                if (!((retorno?.Success ?? false) && !string.IsNullOrEmpty(retorno.Model))) return null;
                return short.TryParse(RetornaCodigoStatusSefaz(retorno.Model)[0], out var codigo) ? codigo : null;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return null;
            }
        }

		/// <summary>
		/// Reads the receipt number from the first nRec element in xDoc, so it works only right
		/// after a call that left such a reply there. With none, Item(0) is null and the
		/// NullReferenceException becomes a failed response.
		/// </summary>
		public SingleResponse<string> ConsultarRecibo()
		{
			try
			{
				var nroRegistro = xDoc.GetElementsByTagName("nRec").Item(0).InnerText;
                var retorno = NFCe.ConsultarRecibo(nroRegistro);
				xDoc.LoadXml(retorno);
				return new SingleResponse<string> { Message = $"{descricaoTS}Consulta do recibo realizada", Model = retorno };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao consultar o recibo da nota: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// A key of valid length is sent as given, untrimmed. A key whose trimmed length is not 44
		/// is not sent. The method then returns a response with Success not set to false, whose
		/// model is a synthetic retEnv with cStat 7777, and xDoc is left unchanged. Callers reading
		/// cStat see 7777, which is neither 100 nor 150, and go on as if the note were not
		/// authorized. A null key throws inside the try and becomes a failure.
		/// </summary>
		public SingleResponse<string> ConsultarNFCe(string chaveNFCe)
		{
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Consultando a nota");
                // Uma chave de acesso válida tem exatamente 44 dígitos.
                if (chaveNFCe.Trim().Length == 44)
                {
                    var retorno = NFCe.ConsultarNF(chaveNFCe);
                    xDoc.LoadXml(retorno);
                    return new SingleResponse<string> { Message = $"{descricaoTS}Consulta NFCe realizada", Model = retorno };
                }
                Logger?.WriteError($"{descricaoTS}Consulta abortada: chave de acesso inválida (tamanho {chaveNFCe.Trim().Length}, esperado 44). Chave recebida: '{chaveNFCe}'.");
                return new SingleResponse<string> { Message = $"{descricaoTS}Consulta NFCe realizada", Model =
                    $"<retEnv><cStat>{(short)7777}</cStat><xMotivo>Erro ao consultar a NFCe. Rejeição manual: Chave inválida</xMotivo></retEnv>" };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{PrefixoErroConsulta}{ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Builds the distribution XML from the authority's query reply. LocalizarEnvioAutorizado
		/// picks the send log under DiretorioLog that matches the key and the digest it reads from
		/// the reply. The component then combines that file's text with the reply and writes
		/// &lt;destination&gt;\&lt;key&gt;-nfce.xml, and the sanitized result is loaded into xDoc
		/// and returned. When no send file is found, the response fails with a message giving the
		/// digest and the number of candidates.
		/// </summary>
		public SingleResponse<string> GerarXMLEnvioDestinatario(string chaveNFCe, string retornoConsulta)
		{
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Gerando XML Destinatário");
                var xmlEnvio = LocalizarEnvioAutorizado(NFCe.DiretorioLog, chaveNFCe, retornoConsulta, out var digestConsulta, out var candidatos);
                if (string.IsNullOrEmpty(xmlEnvio))
                {
                    var motivo = MontarMensagemEnvioNaoLocalizado(chaveNFCe, NFCe.DiretorioLog, digestConsulta, candidatos);
                    Logger?.WriteError(motivo);
                    return new SingleResponse<string>(false, motivo);
                }
                Logger?.WriteInfo($"Componente NFCe - XML de envio selecionado: {Path.GetFileName(xmlEnvio)} " +
                    $"(digest {digestConsulta ?? "não informado na consulta"}, {candidatos} candidato(s) para a chave)");

                string retornoEnvio = File.ReadAllText(xmlEnvio);
                // Path.Combine inserts a separator when needed, unlike the concatenated paths
                // elsewhere in this class.
                string arqEnvDest = Path.Combine(NFCe.DiretorioXmlDestinatario, chaveNFCe + "-nfce.xml");
                string xmlDestinatario = SanitizarXmlComponente(((IspdNFCeX)NFCe).GerarXMLEnvioDestinatario(chaveNFCe, retornoEnvio, retornoConsulta, arqEnvDest), "criação do XML destinatário da NFCe");
                xDoc.LoadXml(xmlDestinatario);
                return new SingleResponse<string> { Message = $"{descricaoTS}XML Destinatário NFCe criado com sucesso", Model = xmlDestinatario };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao tentar criar o XML destinatário da NFCe: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// A non-empty key reloads the stored XML from disk through ReadFile, choosing the
		/// contingency or the normal file, and ignores xmlNFCe; an empty key prints xmlNFCe as
		/// passed. Failures return Sucesso false with the plain exception message, not the
		/// innermost one used elsewhere.
		/// </summary>
		public ResultadoOperacao ImprimirNFCe(string xmlNFCe, string chaveNFCe, string impressora, bool contingencia = false)
		{
			ResultadoOperacao resultado = new ResultadoOperacao(false);
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Imprimindo a nota");
				if (chaveNFCe != "")
				{
					string tipoNota = contingencia ? "-nfce-contingencia" : "-nfce";
					string xml = ReadFile(chaveNFCe, tipoNota, contingencia);
					NFCe.ImprimirDanfce("00001", xml, "", impressora);
				}
				else
				{
					NFCe.ImprimirDanfce("00001", xmlNFCe, "", impressora);
				}
				resultado.Sucesso = true;
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                resultado = new ResultadoOperacao(false) { Mensagem = "Não foi possível realizar a impressão da NFCe.", InfoDados = "Info: " + ex.Message };
			}

			return resultado;
		}

		/// <summary>
		/// Same key-or-XML choice as ImprimirNFCe, exporting the DANFCE to PDF instead of printing
		/// it.
		/// </summary>
		public ResultadoOperacao ExportarNFCePDF(string xmlNFCe, string chaveNFCe, bool contingencia = false)
		{
			ResultadoOperacao resultado = new ResultadoOperacao(false);
			try
			{
				if (chaveNFCe != "")
				{
                    string xml = ReadFile(chaveNFCe, contingencia ? "-nfce-contingencia" : "-nfce", contingencia);
					NFCe.ExportarDanfce("00001", xml, "", 1, "");
				}
				else
				{
					NFCe.ExportarDanfce("00001", xmlNFCe, "", 1, "");
				}
				resultado.Sucesso = true;
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                resultado = new ResultadoOperacao(false) { Mensagem = "Não foi possível exportar a NFCe em formato PDF.", InfoDados = "Info: " + ex.Message };
			}

			return resultado;
		}

		/// <summary>
		/// Same key-or-XML choice as ImprimirNFCe, opening the DANFCE preview.
		/// </summary>
		public ResultadoOperacao VisualizarNFCe(string xmlNFCe, string chaveNFCe, bool contingencia = false)
		{
			ResultadoOperacao resultado = new ResultadoOperacao(false);
			try
			{
				if (chaveNFCe != "")
				{
					string xml = ReadFile(chaveNFCe, contingencia ? "-nfce-contingencia" : "-nfce", contingencia);
					NFCe.VisualizarDanfce("00001", xml, "");
				}
				else
				{
					NFCe.VisualizarDanfce("00001", xmlNFCe, "");
				}
				resultado.Sucesso = true;
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                resultado = new ResultadoOperacao(false) { Mensagem = "Não foi possível realizar a visualização da NFCe.", InfoDados = "Info: " + ex.Message };
			}

			return resultado;
		}

		// Envia a Nota Fiscal por e-mail para o destinatário.
		public ResultadoOperacao EnviarEmailNFCe(string chaveNFCe)
		{
            var resultado = new ResultadoOperacao(false);
			try
			{
                // AnexarDAMFCEPDF stays true on the shared component after this call, so later
                // sends through it also carry this setting.
                NFCe.AnexarDAMFCEPDF = true;
                NFCe.EnviarNotaDestinatario(chaveNFCe, "", "");
				resultado.Sucesso = true;
			}
			catch (Exception ex)
			{
				// Unlike the other methods, the exception is not logged here; only its message
				// reaches the caller.
				resultado = new ResultadoOperacao(false) { Mensagem = "Não foi possível enviar o email da NFCe.", InfoDados = "Info: " + ex.Message };
			}

			return resultado;
		}

		/// <summary>
		/// Uses the TXT dataset layout with the fixed layout version pl_010b and loads the result
		/// into xDoc; EmitirNFCe calls this at the start of every pass.
		/// </summary>
		public SingleResponse<string> ConverterTx2ParaXml(string tx2)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Convertendo Tx2 em XML");
                string retorno = NFCe.ConverterLoteParaXml(tx2, LayoutConv.lkTXTDataSet, "pl_010b");
				xDoc.LoadXml(retorno);
				return new SingleResponse<string> { Message = $"{descricaoTS}Converção Tx2 para XML realizada", Model = retorno };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao converter Tx2 em XML: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Uses the current local time, formatted without an offset, plus an offset for that same
		/// instant from ObterFusoHorarioValido. The reply is loaded into xDoc.
		/// </summary>
		public SingleResponse<string> CancelarNFCe(CancelamentoParam param)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Cancelando a nota");
                var data = DateTime.Now;
                var fusoHorario = ObterFusoHorarioValido(param.FusoHorario, data);

                var retorno = NFCe.CancelarNF(param.Chave, param.Protocolo, param.Justificativa, data.ToString("yyyy-MM-ddTHH:mm:ss"), 1, fusoHorario, "0001");
                xDoc.LoadXml(retorno);
                return new SingleResponse<string> { Message = $"{descricaoTS}Cancelamento da nota realizado", Model = retorno };
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao cancelar a nota: {ex.GetInnerMostExceptionMessage()}");
			}
		}

		/// <summary>
		/// Issues one receipt and returns whatever reply xDoc holds at the end, after saving the
		/// component configuration to nfceConfig.ini. entrouNaTransmissao separates failures before
		/// any send, answered by MontarRetornoNaoTransmitida, from later ones, answered with cStat
		/// 8888. Once it is set on one pass it stays set, so a conversion failure on a retry is
		/// reported as 8888.
		/// </summary>
		public SingleResponse<string> EmitirNFCe(ParamEmissaoNFCe paramEmissaoNFCe)
		{
			string chaveNota = "";
			var entrouNaTransmissao = false;
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Iniciando emissão da nota");
				NFCe.SaveConfig(PathHelper.AppDataFolder + "\\Logs\\Fiscal\\nfceConfig.ini");

				// entrarEmContingencia is recomputed on each pass, and its value from the last
				// pass run chooses the success message. contingenciaDecidida records a caller's
				// confirmation and carries across passes.
				bool entrarEmContingencia = false;
                bool contingenciaDecidida = false;
                short tentativasMaximas = 3; // total de tentativas: 1 inicial + retentativas
                // Wait between passes in milliseconds, used after a 107 status and after an empty
                // send result.
                int esperaEntreTentativas = 5000;
                // Default reason written into the contingency reply; it is replaced by the send
                // error or by the unavailability cStat when one of those occurs.
                var ambiente = "Ambiente de homologação";
                SingleResponse<string> retorno = null;        // conversão txt -> XML
                SingleResponse<string> resultadoConversao = null;  // XML assinado
                SingleResponse<RetornoEnvioNF> resultadoEnvio = null;
                SingleResponse<string> retornoConsultaReal = null;

                // Each pass converts, signs and sends the receipt; on a retry it first queries the
                // tax authority. The loop leaves by break, by throwing, or after 3 passes (one more
                // when contingency is confirmed on the last pass). A pass
                // that ends in continue or a sleep goes on to the next, so each retry re-runs
                // conversion and signing on the current Conteudotx2.
                for (var i = 1; i <= tentativasMaximas; i++)
                {
                    // Retentativa (i >= 2): uma tentativa anterior pode ter sido interrompida DEPOIS
                    // que a SEFAZ autorizou (timeout/queda entre o envio e a resposta). Consultar antes
                    // de reemitir evita a rejeição 539 (chave já existente) quando já está autorizada.
                    if (i > 1 && resultadoConversao?.Model != null)
                    {
                        // On a retry the key comes from the XML signed on the previous pass, so
                        // the query targets the note that may already have been sent.
                        chaveNota = RetornaChaveNF(resultadoConversao.Model);
                        retornoConsultaReal = ConsultarNFCe(chaveNota);
                        // cStat 100 or 150 counts as authorized. A failed query skips this block
                        // and the pass re-emits, while a non-numeric cStat makes Convert.ToInt16
                        // throw into the outer catch.
                        if (retornoConsultaReal != null && retornoConsultaReal.Success
                            && Convert.ToInt16(RetornaCodigoStatusSefaz(retornoConsultaReal.Model)[0]).In(100, 150))
                        {
                            // Looks under DiretorioLogErro for the send log and the newest -sit
                            // file; when both exist, the three-argument GerarXMLEnvioDestinatario
                            // writes the distribution XML. Either way the loop ends, and xDoc
                            // still holds the query reply loaded by ConsultarNFCe, which becomes
                            // the returned model.
                            var xmlEnvioAut = LocalizarEnvioAutorizado(NFCe.DiretorioLogErro, chaveNota, retornoConsultaReal.Model, out var digAut, out var candAut);
                            var dirSitAut = EncontrarArquivoMaisRecente(NFCe.DiretorioLogErro, chaveNota + "-sit");

                            if (!string.IsNullOrEmpty(xmlEnvioAut) && !string.IsNullOrEmpty(dirSitAut))
                            {
                                GerarXMLEnvioDestinatario(chaveNota, xmlEnvioAut, dirSitAut);
                                break;
                            }
                            Logger?.WriteError($"{descricaoTS}Nota {chaveNota} autorizada, porém o XML de distribuição não pôde ser gerado: XML de envio ou de consulta não localizado.");
                            break;
                        }
                        // Não está autorizada ainda: segue com a retentativa normal (reemitir).
                    }

                    // Caso a nota caia em contigência por conta de SEFAZ fora do ar (Timeout ou operação contigência)
                    // Altera o XML para inserir os dados da contigência.
                    entrarEmContingencia = !paramEmissaoNFCe.ReenvioNF && paramEmissaoNFCe.PermitirContingencia && (emitirNFCeEmContingencia || contingenciaDecidida);
                    if (entrarEmContingencia)
                    {
                        // Marca como Contingência Offline (9) e adiciona as tags obrigatórias no bloco da identificação.
                        paramEmissaoNFCe.Conteudotx2 = System.Text.RegularExpressions.Regex.Replace(paramEmissaoNFCe.Conteudotx2, @"tpEmis_B22=\d+", "tpEmis_B22=9");
                        var dhCont = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        var xJust = "Entrou em contingência offline devido à falha de comunicação com a SEFAZ.";
                        // Inserts dhCont_B28, the current time with offset, and xJust_B29 on new
                        // lines right after the rewritten tpEmis line. Example: tpEmis_B22=1
                        // becomes tpEmis_B22=9, then dhCont_B28=<now>, then xJust_B29=<fixed
                        // text>. The change is made on the caller's parameter object, so its
                        // Conteudotx2 keeps these lines after the call.
                        paramEmissaoNFCe.Conteudotx2 = System.Text.RegularExpressions.Regex.Replace(paramEmissaoNFCe.Conteudotx2, @"(tpEmis_B22=9)", $"$1\ndhCont_B28={dhCont}\nxJust_B29={xJust}");
                    }

                    // Conversion and signing failures throw a ResponseException carrying the
                    // failed response, which the outer catch turns into the error reply.
                    retorno = ConverterTx2ParaXml(paramEmissaoNFCe.Conteudotx2);
                    if (retorno == null || !retorno.Success)
                        throw new ResponseException(retorno);

                    resultadoConversao = AssinaXmlNota(retorno.Model);
                    if (resultadoConversao == null || !resultadoConversao.Success)
                        throw new ResponseException(resultadoConversao);

                    // Key taken from the signed XML; the error replies in the catch also use it.
                    chaveNota = RetornaChaveNF(resultadoConversao.Model);
                    if (!entrarEmContingencia)
                    {
                        // Set before the send, so any failure from here on is reported as cStat
                        // 8888 rather than as not transmitted.
                        entrouNaTransmissao = true;
                        // Envia para a SEFAZ
                        resultadoEnvio = EnviarNFCe(resultadoConversao.Model);
                        if (resultadoEnvio == null || !resultadoEnvio.Success)
                        {
                            // Timeout na comunicação: antes de assumir indisponibilidade da SEFAZ e
                            // cair em contingência, confirma o status do serviço; se ela estiver em
                            // operação normal, retenta a autorização.
                            if (!paramEmissaoNFCe.ReenvioNF && paramEmissaoNFCe.PermitirContingencia && resultadoEnvio?.Model?.FalhaComunicacao == true)
                            {
                                // Only a communication failure on a first send that permits
                                // contingency reaches this check; every other failed send is
                                // thrown at the end of the block.
                                var statusSefaz = ConsultarStatusServicoSefaz();
                                int? codigoStatus = statusSefaz;
                                // 107 is taken as the service running, so the method sleeps and
                                // retries while passes remain, and otherwise gives up with the
                                // send error. Example with 3 passes: a timeout on pass 1 or 2
                                // leads to another pass, but on pass 3 it throws.
                                if (codigoStatus == 107)
                                {
                                    Logger?.WriteInfo("Componente NFCe - Timeout na autorização, porém SEFAZ em operação (107). Nova tentativa.");
                                    if (i < tentativasMaximas) { Thread.Sleep(esperaEntreTentativas); continue; }
                                    throw new ResponseException(resultadoEnvio);
                                }
                                else
                                {
                                    Logger?.WriteInfo($"Componente NFCe - SEFAZ indisponível após timeout na autorização (status: {statusSefaz?.ToString() ?? "sem resposta"}).");
                                    // The send error, or a timeout text when it is empty, becomes
                                    // the reason stored in the contingency reply.
                                    ambiente = string.IsNullOrEmpty(resultadoEnvio.ErrorMessage) ? "Timeout na comunicação com a SEFAZ" : resultadoEnvio.ErrorMessage;
                                    // The caller's ConfirmarContingencia callback decides. With no
                                    // callback, or if it declines, the send error is thrown.
                                    if (paramEmissaoNFCe.ConfirmarContingencia != null && paramEmissaoNFCe.ConfirmarContingencia(statusSefaz?.ToString() ?? "timeout", "SEFAZ indisponível"))
                                    {
                                        // The next pass first runs the authorization query above,
                                        // because i is then above 1; only when that query does not
                                        // report 100 or 150 is the contingency XML built.
                                        contingenciaDecidida = true;
                                        // When confirmation comes on the last pass, one more pass
                                        // is allowed so the contingency XML can still be built.
                                        // Example: at i = 3 the limit rises to 4, and pass 4
                                        // writes the contingency file.
                                        if (i == tentativasMaximas) tentativasMaximas++;
                                        continue; // refaz o XML em contingência Offline (9)
                                    }
                                    throw new ResponseException(resultadoEnvio);
                                }
                            }
                            throw new ResponseException(resultadoEnvio);
                        }

                        // SEFAZ respondeu: verificar se foi indisponibilidade do serviço → contingência.
                        if (!string.IsNullOrEmpty(resultadoEnvio.Model?.XmlRetornoEnvio))
                        {
                            var sefazIndisponivel = false;
                            // Empty defaults keep both elements readable if
                            // RetornaCodigoStatusSefaz throws. A parsing error is only logged, and
                            // the pass continues to the duplicate check with these values.
                            string[] cStatRejeicao = { "", "" };
                            try
                            {
                                cStatRejeicao = RetornaCodigoStatusSefaz(resultadoEnvio.Model.XmlRetornoEnvio);
                                sefazIndisponivel = SefazIndisponivel(cStatRejeicao[0]);
                                if (sefazIndisponivel)
                                {
                                    Logger?.WriteInfo($"Componente NFCe - SEFAZ indisponível na emissão: cStat {cStatRejeicao[0]} - {cStatRejeicao[1]}");
                                    ambiente = $"SEFAZ indisponível na emissão: {cStatRejeicao[0]} - {cStatRejeicao[1]}";
                                }
                            }
                            catch (Exception exIndisp) { Logger?.WriteException(exIndisp); }

                            if (sefazIndisponivel)
                            {
                                // Garante a chave de acesso no retorno da emissão.
                                InjetarChaveNoRetorno(chaveNota);

                                // Without permission, a callback or the caller's consent, the
                                // unavailability reply stays in xDoc, with the key added, and is
                                // returned as the result.
                                if (paramEmissaoNFCe.ReenvioNF || !paramEmissaoNFCe.PermitirContingencia
                                    || paramEmissaoNFCe.ConfirmarContingencia == null
                                    || !paramEmissaoNFCe.ConfirmarContingencia(cStatRejeicao[0], cStatRejeicao[1]))
                                {
                                    break;
                                }
                                contingenciaDecidida = true;
                                // Same extension of the limit as after a confirmed timeout.
                                if (i == tentativasMaximas) tentativasMaximas++;
                                continue; // refaz o XML em contingência Offline (9)
                            }

                            // Duplicidade: busca a situação real da nota em vez de repetir a rejeição.
                            if (RejeitadoPorDuplicidade(cStatRejeicao[0]))
                            {
                                // Receives ConsultarNFCe as the query and a generator that calls
                                // the two-argument GerarXMLEnvioDestinatario with the query XML;
                                // the loop ends afterwards.
                                AdotarSituacaoRealAposDuplicidade(
                                    chaveNota,
                                    ConsultarNFCe,
                                    (chave, xmlConsulta) => GerarXMLEnvioDestinatario(chave, xmlConsulta));
                                break;
                            }

                            break; // resposta da SEFAZ normal
                        }

                        // Sem retorno (timeout/queda de rede): segue para nova tentativa.
                        if (i < tentativasMaximas)
                            Thread.Sleep(esperaEntreTentativas);
                    }
                    else
                    {
                        // Contingency pass: nothing is sent. The signed XML is saved for a later
                        // AutorizarEmContingencia, and xDoc becomes the synthetic cStat 999 reply
                        // carrying ambiente as its reason.
                        GravarXmlContingenciaNFCe(resultadoConversao.Model, ambiente);
                        break;
                    }
                }

                // The message reflects only the last pass run: a contingency pass reports offline
                // contingency, and any other ending reports a normal emission, even when xDoc
                // holds a rejection.
                return new SingleResponse<string>
                {
                    Message = $"{descricaoTS}Emissão{(!entrarEmContingencia ? " da nota realizada" : " em contingência Offline")}",
                    Model = xDoc.InnerXml.ToString()
                };
			}
			catch (Exception ex)
			{
                Logger?.WriteException(ex);
				// Falha antes da transmissão (geração/assinatura do XML).
                if (!entrouNaTransmissao)
                {
                    return new SingleResponse<string>(false,
                        ComponenteBase.MontarRetornoNaoTransmitida(chaveNota, ex.GetInnerMostExceptionMessage()));
                }
                // After a send was attempted, the error is wrapped as a retEnv holding the key,
                // cStat 8888 and the innermost message, in the same shape as an authority reply.
                return new SingleResponse<string>(false, $"<retEnv><chNFe>{chaveNota}</chNFe><cStat>{(short)8888}</cStat><xMotivo>{ex.GetInnerMostExceptionMessage()}</xMotivo></retEnv>");
			}
		}

        // Garante a chave de acesso no XML de retorno da emissão, caso ainda não exista.
        private void InjetarChaveNoRetorno(string chaveNF)
        {
            // Errors are only logged, and the caller continues with xDoc as it stands.
            try
            {
                // Does nothing for a key that is not 44 characters after trimming, or when xDoc
                // has no root element.
                if (string.IsNullOrEmpty(chaveNF) || chaveNF.Trim().Length != 44 || xDoc?.DocumentElement == null)
                    return;
                var lista = xDoc.GetElementsByTagName("chNFe");
                // Any existing chNFe element with 44 characters of text leaves the document
                // unchanged, so the key is never added twice.
                for (var i = 0; i < lista.Count; i++)
                    if ((lista[i].InnerText ?? "").Trim().Length == 44) return; // já possui chave válida

                var ns = xDoc.DocumentElement.NamespaceURI; // mantém o namespace do documento
                // The new element is created in the root's namespace and appended as the root's
                // last child.
                var el = string.IsNullOrEmpty(ns) ? xDoc.CreateElement("chNFe") : xDoc.CreateElement("chNFe", ns);
                el.InnerText = chaveNF.Trim();
                xDoc.DocumentElement.AppendChild(el);
                Logger?.WriteInfo($"{descricaoTS}Chave de acesso injetada no retorno da emissão: {chaveNF.Trim()}");
            }
            catch (Exception ex) { Logger?.WriteException(ex); }
        }

        // Procura, entre os XML dos diretórios de log do componente, o arquivo cujo nome contém a
        // chave de acesso da nota (UF + CNPJ + série + número). Retorna "" se não houver correspondência.
        public string RecuperarChaveAcesso(string cnpj, int serie, int numero)
        {
            try
            {
                // A CNPJ that is not 14 digits after removing non-digits returns "" without
                // searching.
                cnpj = (cnpj ?? "").RetornaNumerosApenas();
                if (cnpj.Length != 14)
                    return "";
                var ufCodigo = RetornarCodigoUF(NFCe.UF);
                // Falls back to any two digits when the configured UF yields no code.
                var ufRegex = string.IsNullOrEmpty(ufCodigo) ? @"\d{2}" : ufCodigo;
                // Pattern pieces: UF (2 digits), four digits, CNPJ (14), two digits, series
                // zero-padded to 3, number zero-padded to 9 and ten more digits, 44 in all. The
                // lookarounds reject a run inside a longer digit string. Example: serie 1 and
                // numero 123 require ...001000000123... after the CNPJ and two digits.
                var procura = new System.Text.RegularExpressions.Regex(
                    $@"(?<!\d){ufRegex}\d{{4}}{cnpj}\d{{2}}{serie:D3}{numero:D9}\d{{10}}(?!\d)");
                // DiretorioLog is searched before DiretorioLogErro, top level only, and only file
                // names are matched; the first matching file wins, and missing folders are
                // skipped.
                foreach (var pasta in new[] { NFCe.DiretorioLog, NFCe.DiretorioLogErro })
                {
                    if (string.IsNullOrEmpty(pasta) || !Directory.Exists(pasta))
                        continue;
                    foreach (var arquivo in Directory.EnumerateFiles(pasta, "*.xml", SearchOption.TopDirectoryOnly))
                    {
                        var m = procura.Match(Path.GetFileName(arquivo));
                        if (m.Success)
                        {
                            Logger?.WriteInfo($"{descricaoTS}Chave de acesso recuperada do arquivo de log: {m.Value}");
                            return m.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
            }
            return "";
        }

        // Localiza a chave na SEFAZ recompondo-a com o código da UF, o modelo "65" e os tipos de
        // emissão informado, normal (1) e offline (9).
        public ResultadoLocalizacaoChave LocalizarChaveNaSefaz(MelvoLix.ComposicaoChaveAcessoParam composicao)
        {
            // Sets the UF code and model 65 on the value returned by Copiar.
            // LocalizarChaveRecomposta then tries the listed tpEmis values, using ConsultarNFCe as
            // the query and the consultation error prefix.
            var baseComposicao = composicao.Copiar();
            baseComposicao.CodigoUF = RetornarCodigoUF(NFCe.UF);
            baseComposicao.Modelo = 65;
            // The given tpEmis comes first; when it is already 1 or 9, that value appears twice in
            // the list.
            var tpEmisRetornados = new[] { baseComposicao.TipoEmissao, 1, 9 };
            return LocalizarChaveRecomposta(baseComposicao, tpEmisRetornados, ConsultarNFCe, PrefixoErroConsulta);
        }

        /// <summary>
        /// Shared by ConsultarNFCe's error response and LocalizarChaveRecomposta, so both report
        /// query errors with the same text.
        /// </summary>
        private string PrefixoErroConsulta => $"{descricaoTS}Ocorreu um erro ao consultar a NFCe: ";

        // Gravar XML de NFCe em contingência
        private string GravarXmlContingenciaNFCe(string xmlNFCe, string errorMessage)
        {
            // The subfolder is appended directly, so DiretorioXmlDestinatario has to end with a
            // separator; the folder is created on first use.
            var pathXmlContingencia = $@"{NFCe.DiretorioXmlDestinatario}ContingenciaNFCe\";
            if (!Directory.Exists(pathXmlContingencia))
                Directory.CreateDirectory(pathXmlContingencia);
            var chaveNota = RetornaChaveNF(xmlNFCe);
            var pathArquivoContingenciaNFCe = $@"{pathXmlContingencia}{chaveNota}-nfce-contingencia.xml";
            // Overwrites any earlier contingency file for the same key.
            using (StreamWriter sw = new StreamWriter(pathArquivoContingenciaNFCe, false))
            {
                sw.Write(xmlNFCe);
            }
            // Replaces xDoc with a synthetic retEnviNFe holding the reason (Ambiente de
            // homologação when empty), cStat 999 and the key; EmitirNFCe returns this as its
            // model.
            xDoc.LoadXml(
                $@"<retEnviNFe><xRetornoErroComunicacao>{(string.IsNullOrEmpty(errorMessage) ? "Ambiente de homologação" : errorMessage.Trim())}</xRetornoErroComunicacao><cStat>{(short)999}</cStat><xMotivo>Registrada como Contingencia Offline</xMotivo><chNFe>{chaveNota}</chNFe></retEnviNFe>");
            return pathArquivoContingenciaNFCe;
        }

        /// <summary>
        /// Sends a receipt saved in contingency: with a key, the XML comes from its contingency
        /// file, and without one the passed XML is used. Each pass first queries the authority. 100
        /// or 150 means it is already authorized, so distribution XML is built from the logs and
        /// the query reply is returned. Otherwise the XML is sent: a failed send throws at once,
        /// and a reply ends the loop.
        /// </summary>
        public SingleResponse<string> AutorizarEmContingencia(string xmlNFCe, string chaveNFCe)
        {
			try
			{
                Logger?.WriteInfo($"Componente NFCe - Autorização contingência. Emitindo a nota");

                if (chaveNFCe != "")
				{
					xmlNFCe = ReadFile(chaveNFCe, "-nfce-contingencia", true);
				}
                // Fails only when xmlNFCe is null, since any string passes this type test.
                if (!(xmlNFCe is string))
                    throw new ResponseException("XML da NFCe em contingência não encontrado!");

                var notaAutorizada = false;
                short tentativasMaximas = 3;
                var esperaEntreTentativas = 5000;
                SingleResponse<RetornoEnvioNF> resultado = null;
                for (var i = 1; i <= tentativasMaximas; i++)
                {
                    // Se a SEFAZ já tiver autorizado a nota, distribui o XML autorizado em vez de retransmitir.
                    var retornoConsulta = ConsultarNFCe(chaveNFCe);
                    if (retornoConsulta != null && retornoConsulta.Success
                        && Convert.ToInt16(RetornaCodigoStatusSefaz(retornoConsulta.Model)[0]).In(100, 150))
                    {
                        var xmlEnvioAut = LocalizarEnvioAutorizado(NFCe.DiretorioLogErro, chaveNFCe, retornoConsulta.Model, out var digAut, out var candAut);
                        var dirSitAut = EncontrarArquivoMaisRecente(NFCe.DiretorioLogErro, chaveNFCe + "-sit");

                        if (!string.IsNullOrEmpty(xmlEnvioAut) && !string.IsNullOrEmpty(dirSitAut))
                        {
                            GerarXMLEnvioDestinatario(chaveNFCe, xmlEnvioAut, dirSitAut);
                        }
                        else
                        {
                            Logger?.WriteError($"{descricaoTS}Nota {chaveNFCe} autorizada, porém o XML de distribuição não pôde ser gerado: XML de envio ou de consulta não localizado.");
                        }

                        notaAutorizada = true;
                        break;
                    }

                    // Envia para a SEFAZ
                    resultado = EnviarNFCe(xmlNFCe);
                    if (resultado == null || !resultado.Success)
                        throw new ResponseException(resultado);
                    if (!string.IsNullOrEmpty(resultado.Model?.XmlRetornoEnvio)) break;
                    if (i < tentativasMaximas) { Thread.Sleep(esperaEntreTentativas); }
                }

                // The model is whatever xDoc last loaded: the query reply when the note was
                // already authorized, otherwise the send reply.
                return new SingleResponse<string>
                {
                    Message = notaAutorizada
                        ? $"Nota em contingência já está autorizada. Status da nota atualizado."
                        : $"Emissão da nota em contingência realizada com sucesso.",
                    Model = xDoc.InnerXml.ToString()
                };
			}
			catch (Exception ex)
			{
                Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao emitir a NFCe: {ex.GetInnerMostExceptionMessage()}");
            }
		}

		/// <summary>
		/// Voids a range of numbers for model 65 using the configured emitter CNPJ, with the first
		/// argument passed empty. A null reply is thrown as a ResponseException; otherwise the
		/// reply is loaded into xDoc and returned.
		/// </summary>
		public SingleResponse<string> InutilizarNF(ParametrosInutilizacaoNF paramInut)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Inutilizando a nota");

				// Série vem da chamada; fixos: Modelo ("65") e CNPJ.
				string xmlRetorno = NFCe.InutilizarNF(
					""
				   , paramInut.Ano.ToString()
				   , NFCe.CNPJ
				   , "65"
				   , paramInut.Serie.ToString()
				   , paramInut.NotaInicial.ToString()
				   , paramInut.NotaFinal.ToString()
				   , paramInut.Justificativa);

				if (xmlRetorno == null)
					throw new ResponseException(xmlRetorno);

				xDoc.LoadXml(xmlRetorno);

				return new SingleResponse<string>
				{
					Message = $"{descricaoTS}Inutilização das NFCes realizada com sucesso",
					Model = xDoc.InnerXml.ToString()
				};
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao tentar inutilizar NFCes: {ex.GetInnerMostExceptionMessage()}");
            }
		}

		/// <summary>
		/// Computes the voiding key for the same values InutilizarNF sends, without contacting the
		/// authority; xDoc is untouched.
		/// </summary>
		public SingleResponse<string> CalcularChaveInutilizacaoNF(ParametrosInutilizacaoNF paramInut)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Calculando Chave Inutilização da nota");

				// Série vem da chamada; fixos: Modelo ("65") e CNPJ.
				string retorno = NFCe.CalculaChaveInutilizacao(paramInut.Ano.ToString()
					, NFCe.CNPJ
					, "65"
					, paramInut.Serie.ToString()
					, paramInut.NotaInicial.ToString()
					, paramInut.NotaFinal.ToString());

				if (retorno == null)
					throw new ResponseException(retorno);

				return new SingleResponse<string>
				{
					Message = $"{descricaoTS} Cálculo Chave Inutilização das NFCes realizada com sucesso",
					Model = retorno
				};
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao tentar calcular a chave de inutilização das NFCes: {ex.GetInnerMostExceptionMessage()}");
            }
		}

		// Gravar XML de NFCe no enviLote
		private string GravarXmlEnvioNFCe(string xmlNFCe)
		{
			// Writes under the EnvioNFCe subfolder as <key>-env-sinc-lot.xml, overwriting any
			// earlier file; DiretorioXmlDestinatario has to end with a separator.
			var pathLogEnvioNFCe = $@"{NFCe.DiretorioXmlDestinatario}EnvioNFCe\";
			if (!Directory.Exists(pathLogEnvioNFCe))
				Directory.CreateDirectory(pathLogEnvioNFCe);
			var chaveNota = RetornaChaveNF(xmlNFCe);
			var pathArquivoEnvioNFCe = $@"{pathLogEnvioNFCe}{chaveNota}-env-sinc-lot.xml";
			using (StreamWriter sw = new StreamWriter(pathArquivoEnvioNFCe, false))
			{
				sw.Write(xmlNFCe);
			}
			return pathArquivoEnvioNFCe;
		}

		// Gravar XML da consulta de uma NFCe
		private string GravarXmlConsultaNFCe(string chaveNF, string xmlNFCe)
		{
			// Writes under ConsultaNFCe as <key>-sit.xml, overwriting any earlier file; the key
			// comes from the caller, not from the XML.
			var pathLogConsultaNFCe = $@"{NFCe.DiretorioXmlDestinatario}ConsultaNFCe\";
			if (!Directory.Exists(pathLogConsultaNFCe))
				Directory.CreateDirectory(pathLogConsultaNFCe);
			var pathArquivoConsultaNFCe = $@"{pathLogConsultaNFCe}{chaveNF}-sit.xml";
			using (StreamWriter sw = new StreamWriter(pathArquivoConsultaNFCe, false))
			{
				sw.Write(xmlNFCe);
			}
			return pathArquivoConsultaNFCe;
		}

		/// <summary>
		/// Three-argument overload: passes the send and query file names to the component with an
		/// empty output path and discards its result, leaving xDoc untouched. EmitirNFCe and
		/// AutorizarEmContingencia call it with files found in DiretorioLogErro.
		/// </summary>
		public SingleResponse<string> GerarXMLEnvioDestinatario(string chaveNF, string nomeArqEnv, string nomeArqCon)
		{
			try
			{
				Logger?.WriteInfo($"Componente NFCe - Gravando o XML destinatário da nota");
				((IspdNFCeX)NFCe).GerarXMLEnvioDestinatario(chaveNF, nomeArqEnv, nomeArqCon, "");
				return new SingleResponse<string> { Message = $"{descricaoTS}XML destinatário gravado com sucesso.", Model = "XML destinatário gravado com sucesso." };
			}
			catch (Exception ex)
			{
                Logger?.WriteException(ex);
                return new SingleResponse<string>(false, $"{descricaoTS}Ocorreu um erro ao gravar o XML destinatário a NFCe: {ex.GetInnerMostExceptionMessage()}");
            }
		}

		/// <summary>
		/// The override file is loaded on top of the settings already applied, but only when the
		/// debug settings XML exists and the first row of its first table has LoadArquivoConfigNFCe
		/// exactly "S" and a CaminhoArquivoConfigNFCe that exists. A missing table, row or column
		/// throws and is only logged, leaving the earlier settings in place.
		/// </summary>
		private void VerificaLoadArquivoConfig()
		{
			string pathArquivo = PathHelper.ArquivoDebugConfigFiscal;
			try
			{
                Logger?.WriteInfo($"Load Arquivo Config");
                if (File.Exists(pathArquivo))
				{
					DataSet ds = new DataSet(); //conjunto de dados
					ds.ReadXml(pathArquivo);
					var LoadArquivo = ds.Tables[0].Rows[0]["LoadArquivoConfigNFCe"].ToString();
					var CaminhoArqConfig = ds.Tables[0].Rows[0]["CaminhoArquivoConfigNFCe"].ToString();

					if (LoadArquivo.Equals("S") && File.Exists(CaminhoArqConfig))
					{
						NFCe.LoadConfig(CaminhoArqConfig);
					}
				}
			}
			catch (Exception ex)
			{
				Logger?.WriteException(ex);
			}
		}
	}
}
