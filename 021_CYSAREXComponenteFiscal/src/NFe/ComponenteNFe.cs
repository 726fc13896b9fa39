/*
 * Wraps a native NF-e component object and a companion data set, both passed in through a
 * parameter object, to configure the component, talk to SEFAZ and render DANFE output, mostly
 * turning failures into response objects. Inicializar creates the shared xDoc and loads
 * configuration. Later calls load each SEFAZ or file reply into that same xDoc, so a step can read
 * what the previous one left there, as ConsultarRecibo does with the nRec of the send reply.
 * EnviarNFe is the central path: convert Tx2 to XML, sign, send, then poll or re-query within a
 * three-attempt loop. Helpers recover access keys from log file names or by recomposing them
 * against SEFAZ.
 */
using Common.Logging;
using Consumer.Common;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Resultados;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using NFeDataSetX;
using NFeX;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using MelvoLix;
using static System.String;

namespace CYSAREX.Componente.Fiscal.NFe
{
    /// <summary>
    /// Most public methods catch every exception, log it through the optional Logger and return a
    /// failed response whose message starts with descricaoTS. InjetarChaveNoRetorno,
    /// RecuperarChaveAcesso and VerificaLoadArquivoConfig only log and carry on.
    /// LocalizarChaveNaSefaz has no catch of its own.
    /// </summary>
    public class ComponenteNFe : ComponenteBase
    {
        //********************************************* CAMPOS *****************************************************************

        //Main object (NFe.dll)
        public spdNFeX NFe;

        //NFe DataSet (NFeDataSetX.dll)
        private spdNFeDataSetX NFeDataSet;

        /// <summary>
        /// CNPJ of the consumer application, passed to ConfigurarSoftwareHouse in LoadConfig. It is
        /// distinct from NFe.CNPJ, which comes from the emitter configuration.
        /// </summary>
        private readonly string cnpjConsumer;

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Prefix put in front of response messages and some log lines so callers can tell which
        /// component produced them.
        /// </summary>
        private readonly string descricaoTS = "Componente NFe TS. ";

        //************************************ CONSTRUTORES **********************************************************************

        /// <summary>
        /// Ao instanciar a classe faça a inicialização dos objetos necessários para uso do SPED.
        /// </summary>
        public ComponenteNFe(ParametroServicoComponenteNFe param, ILogger logger) : base(logger)
        {
            // The component instances are taken from the parameter object, not created here, so
            // their lifetime belongs to whoever built the parameter.
            NFe = param.NFe;
            NFeDataSet = param.NFeDataSet;
            cnpjConsumer = param.CnpjConsumer;
        }

        /// <summary>
        /// Inicializa o componente e carrega a configuração informada.
        /// </summary>
        public IExecutionResponse Inicializar(Dictionary<string, string> dadosConfig)
        {
            try
            {
                // A fresh XmlDocument per initialization. Every later method that loads a reply
                // writes into this one instance, so calls sharing it at the same time overwrite
                // each other's reply.
                xDoc = new XmlDocument();
                Logger?.WriteInfo("Inicializando o componente NFe");
                // A missing key in dadosConfig raises KeyNotFoundException from the dictionary
                // indexer inside CarregarConfig. It is caught below and returned as a failed
                // response with the install and restart hint.
                LoadConfig(dadosConfig);
                return new ExecutionResponse();
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ExecutionResponse(e, descricaoTS + "Ocorreu um erro ao inicializar o componente. Verifique se o componente está instalado, reinicie o CONSUMER e tente novamente! Erro: " + e.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// Configuration order matters: fixed paths first, then values from dadosConfig, then
        /// optional directory overrides, then the optional debug config file, and finally the
        /// technical-responsible token. Each key read here (HttpLibsRecursos, TimeOut,
        /// NomeCertificado, CNPJ, UF, AmbienteNFe, DiretorioXmlDestinatarioNFe, DiretorioLogoNFe)
        /// must exist in the dictionary or the indexer throws.
        /// </summary>
        private void CarregarConfig(Dictionary<string, string> dadosConfig)
        {
            Logger?.WriteInfo("Carregando configuração");

            //Seta os caminhos para Leitura e Gravação dos arquivos necessários para o funcionamento do componente
            NFe.DiretorioTemplates = @"C:\Program Files\GalroNix\NFe\Arquivos\Templates\";
            NFe.DiretorioEsquemas = @"C:\Program Files\GalroNix\NFe\Arquivos\Esquemas\";
            // Error log and normal log share one folder. RecuperarChaveAcesso and
            // GerarXMLEnvioDestinatario search this folder for XML files of earlier sends.
            NFe.DiretorioLogErro = PathHelper.AppDataFolder + @"\Logs\Fiscal\LogsNFe\";
            NFe.DiretorioLog = PathHelper.AppDataFolder + @"\Logs\Fiscal\LogsNFe\";
            // Default destination folder, replaced a few lines below when
            // DiretorioXmlDestinatarioNFe is non-empty.
            NFe.DiretorioXmlDestinatario = PathHelper.XMLDestinatarioNFeFolder;
            NFe.ArquivoServidoresHom = @"C:\Program Files\GalroNix\NFe\Arquivos\nfeServidoresHom.ini";
            NFe.ArquivoServidoresProd = @"C:\Program Files\GalroNix\NFe\Arquivos\nfeServidoresProd.ini";
            NFe.AtualizarArquivoServidores = true;
            NFe.DiretorioLicense = PathHelper.AppDataFolder;

            //Carrega os dados do XML Config.
            NFe.HttpLibs = dadosConfig["HttpLibsRecursos"];
            NFe.TimeOut = Helper.ToInt16(dadosConfig["TimeOut"]);
            NFe.NomeCertificado = dadosConfig["NomeCertificado"];
            // Only the digits of the configured CNPJ are kept, so a value written with dots, slash
            // and dash is reduced to its 14 digits. InutilizarNF and CalcularChaveInutilizacaoNF
            // reuse this value.
            NFe.CNPJ = dadosConfig["CNPJ"].RetornaNumerosApenas();
            NFe.UF = dadosConfig["UF"];
            // The integer from AmbienteNFe is cast straight to the enum, so it must match the
            // enum's numeric values. The same number is later cast to TiposAmbiente through byte.
            NFe.Ambiente = (NFeX.Ambiente)Helper.ToInt32(dadosConfig["AmbienteNFe"]);

            // An empty value keeps the default set above; only a non-empty value overrides it.
            if (dadosConfig["DiretorioXmlDestinatarioNFe"].ToStringOrEmptyString() != "")
            {
                NFe.DiretorioXmlDestinatario = dadosConfig["DiretorioXmlDestinatarioNFe"];
            }

            if (dadosConfig["DiretorioLogoNFe"].ToStringOrEmptyString() != "")
            {
                NFe.LogotipoEmitente = dadosConfig["DiretorioLogoNFe"];
            }

            // Runs after all settings above, so a debug config file loaded here is applied on top
            // of them. The CSRT assignments that follow still come last.
            VerificaLoadArquivoConfig();

            // Informa os dados do responsavel técnico (carrega os dados do certificado passa ser enviado quando houver regra no estado).
            if (InformarDadosResponsavelTecnico(dadosConfig["UF"].ToUpper(), (TiposAmbiente)(byte)NFe.Ambiente) && dadosConfig["UF"].ToUpper() == "PR")
            {
                // Applies only for UF PR and only when InformarDadosResponsavelTecnico accepts the
                // UF and environment. Production uses id 02 with its token; any other environment
                // uses id 01. The UF is upper-cased before both checks, so "pr" also qualifies.
                NFe.IdCSRT = NFe.Ambiente == NFeX.Ambiente.akProducao ? "02" : "01";
                NFe.CSRT = NFe.Ambiente == NFeX.Ambiente.akProducao ? "CSRT_PRODUCAO_PLACEHOLDER" : "CSRT_HOMOLOGACAO_PLACEHOLDER";
            }

            // Token usado quando há depurador anexado.
            if (Debugger.IsAttached)
            {
                // Comes after the UF branch, so with a debugger attached id 03 replaces whatever
                // was set above, for any UF.
                NFe.IdCSRT = "03";
                NFe.CSRT = "CSRT_DEBUG_PLACEHOLDER";
            }
        }

        /// <summary>
        /// ListarCertificados returns the names joined with "|", which SepararCertificados splits
        /// into the array. An empty array is still a successful response; only the log line
        /// differs.
        /// </summary>
        public SingleResponse<string[]> RetornaListaCertificados()
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Consulta de certificados");

                var lista = SepararCertificados(NFe.ListarCertificados("|"));
                if (lista.Length == 0)
                {
                    Logger?.WriteInfo("Componente NFe - Nenhum certificado encontrado no repositório do Windows desta estação");
                }

                return new SingleResponse<string[]>
                {
                    Message = descricaoTS + "Consulta de certificados realizada",
                    Model = lista
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string[]>
                {
                    Success = false,
                    Message = descricaoTS + "Ocorreu um erro ao realizar a consulta de certificados: " + e.GetInnerMostExceptionMessage(),
                    Model = null
                };
            }
        }

        /// <summary>
        /// Builds the path by plain concatenation. For key K and extension "-nfe" it is
        /// DiretorioXmlDestinatario + K + "-nfe.xml"; with contingencia, as callers pass it, it
        /// becomes DiretorioXmlDestinatario + "\ContingenciaNFe\" + K + "-nfe-contingencia.xml".
        /// The directory therefore needs a trailing separator. Loading replaces the content of the
        /// shared xDoc, and a missing file throws to the caller.
        /// </summary>
        public string ReadFile(string Arquivo, string extencao, bool contingencia = false)
        {
            string varCaminhoArquivo = NFe.DiretorioXmlDestinatario + (contingencia ? "\\ContingenciaNFe\\" : "") + Arquivo + extencao + ".xml";

            xDoc.Load(varCaminhoArquivo);

            return xDoc.InnerXml;
        }

        /// <summary>
        /// The software-house registration is done before CarregarConfig, so it precedes every
        /// setting and the debug config load.
        /// </summary>
        public void LoadConfig(Dictionary<string, string> dadosConfig)
        {
            Logger?.WriteInfo("Configurando SoftwareHouse");
            NFe.ConfigurarSoftwareHouse(cnpjConsumer, "SOFTWARE_HOUSE_TOKEN_PLACEHOLDER");
            CarregarConfig(dadosConfig);
        }

        /// <summary>
        /// Returns the component's service-status reply as text; xDoc is left untouched here.
        /// </summary>
        public SingleResponse<string> RetornaStatusSefaz()
        {
            try
            {
                var statusServico = NFe.StatusDoServico();
                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Consulta status Sefaz realizada",
                    Model = statusServico
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao realizar a consulta do Status Sefaz: " + e.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// Signs the given XML and returns the signed text. xDoc is not changed, so callers that
        /// need the signed document keep the returned Model, as EnviarNFe does.
        /// </summary>
        public SingleResponse<string> AssinaXmlNota(string xmlNFe)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Assinando XML da nota");
                xmlNFe = NFe.AssinarNota(xmlNFe);
                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Assinatura xml nota realizada",
                    Model = xmlNFe
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao assinar XML da nota: " + e.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// The converted XML is loaded into xDoc for two reasons. A malformed result lands in the
        /// catch as a failure, and a valid one is left as the current document.
        /// </summary>
        public SingleResponse<string> ConverterTx2ParaXml(string tx2)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Convertendo Tx2 em XML");
                var retorno = NFe.ConverterLoteParaXML(tx2, LayoutConv.lkTx2, "pl_010b");
                xDoc.LoadXml(retorno);
                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Converção Tx2 para XML realizada",
                    Model = retorno
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao converter Tx2 em XML: " + e.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// Retry loop of at most three attempts. Each attempt converts and signs the Tx2 again and
        /// sends it. From the second attempt on, the key of the previous signed XML is first
        /// queried at SEFAZ, and status 100 or 150 there ends the loop without resending. Status
        /// 105 or 776 waits 5 seconds and retries; duplicity rejection adopts the real SEFAZ
        /// situation; any other status ends the loop. The returned Model is whatever reply is in
        /// xDoc at the end.
        /// </summary>
        public SingleResponse<string> EnviarNFe(string tx2)
        {
            string chaveNF = "";
            bool transmitida = false;
            try
            {
                Logger?.WriteInfo("Componente NFe - Emitindo NFe");
                // The current component settings are saved to a file under the log folder before
                // every emission.
                NFe.SaveConfig(PathHelper.AppDataFolder + @"\Logs\Fiscal\nfeConfig.ini");

                const int qtdTentativas = 3;
                const int pausaTentativaMs = 5000;

                string[] retornoSefaz = { "", "" };
                bool usarSincrono = true;
                SingleResponse<string> retornoConverter = null;
                SingleResponse<string> retornoAssina = null;
                SingleResponse<string> retornoConsultaChave = null;

                // Example: three replies of 105 give two 5-second pauses, because no pause follows
                // the last attempt. The method then returns a successful response carrying the
                // last 105 reply.
                for (int tentativa = 1; tentativa <= qtdTentativas; tentativa++)
                {
                    // Tenta consultar antes da retransmissão para verificar se a
                    // nota foi enviada com êxito na SEFAZ (não duplica o envio).
                    if (tentativa > 1 && retornoAssina != null && retornoAssina.Model != null)
                    {
                        // The key comes from the XML signed in the previous attempt. ConsultarNFe
                        // also loads its reply into xDoc, so breaking here returns that query
                        // reply.
                        chaveNF = RetornaChaveNF(retornoAssina.Model);
                        retornoConsultaChave = ConsultarNFe(chaveNF);
                        if (retornoConsultaChave != null && retornoConsultaChave.Success)
                        {
                            retornoSefaz = RetornaCodigoStatusSefaz(retornoConsultaChave.Model);
                            // A query status other than 100 or 150 falls through to a full
                            // reconvert, resign and resend.
                            if (Convert.ToInt16(retornoSefaz[0]).In(100, 150))
                            {
                                break;
                            }
                        }
                    }

                    // Conversion and signing throw ResponseException on failure. On the first
                    // attempt that happens before transmitida is set, so the catch builds the
                    // not-transmitted reply. On later attempts transmitida is already true from
                    // the first one.
                    retornoConverter = ConverterTx2ParaXml(tx2);
                    if (retornoConverter == null || !retornoConverter.Success)
                    {
                        throw new ResponseException(retornoConverter);
                    }

                    retornoAssina = AssinaXmlNota(retornoConverter.Model);
                    if (retornoAssina == null || !retornoAssina.Success)
                    {
                        throw new ResponseException(retornoAssina);
                    }

                    var retEnviaNfSefaz = string.Empty;
                    // The key is taken before transmitida is set so that the error replies in the
                    // catch can include it.
                    chaveNF = RetornaChaveNF(retornoAssina.Model);

                    // A partir deste ponto o xml já está assinado. Qualquer falha
                    // a partir daqui é tratada como "transmitida" pelo
                    // chamador para evitar reassinatura/duplicidade.
                    transmitida = true;

                    if (usarSincrono)
                    {
                        // Synchronous send is the default. The reply is parsed into xDoc, so a
                        // malformed reply throws and is reported as transmitted.
                        retEnviaNfSefaz = NFe.EnviarNFSincrono("0001", retornoAssina.Model, false);
                        xDoc.LoadXml(retEnviaNfSefaz);
                        if (retEnviaNfSefaz.ToStringOrEmptyString() == null)
                        {
                            throw new ResponseException(retEnviaNfSefaz);
                        }

                        retornoSefaz = RetornaCodigoStatusSefaz(retEnviaNfSefaz);
                    }
                    else
                    {
                        // Asynchronous path, used only after a 776 reply. A reply containing cStat
                        // 452 is thrown as an error instead of being followed by a receipt query.
                        retEnviaNfSefaz = NFe.EnviarNF("0001", retornoAssina.Model, false);
                        xDoc.LoadXml(retEnviaNfSefaz);
                        if (retEnviaNfSefaz.ToStringOrEmptyString() == null || retEnviaNfSefaz.Contains($"<cStat>{452}</cStat>"))
                        {
                            throw new ResponseException(retEnviaNfSefaz);
                        }

                        // ConsultarRecibo reads nRec from xDoc, which at this point holds the send
                        // reply just loaded, so the order of these two calls must be kept.
                        var retornoConsultaRecibo = ConsultarRecibo();
                        if (retornoConsultaRecibo == null || !retornoConsultaRecibo.Success)
                        {
                            throw new ResponseException(retornoConsultaRecibo);
                        }

                        retornoSefaz = RetornaCodigoStatusSefaz(retornoConsultaRecibo.Model);
                    }

                    // Lote/NF ainda em processamento: aguarda e tenta novamente
                    if (Convert.ToInt16(retornoSefaz[0]).In(105) || Convert.ToInt16(retornoSefaz[0]).In(776))
                    {
                        // A 776 reply switches the next attempt to the asynchronous send; 105
                        // keeps the current mode.
                        if (Convert.ToInt16(retornoSefaz[0]).In(776))
                        {
                            usarSincrono = false;
                        }

                        if (tentativa < qtdTentativas)
                        {
                            Thread.Sleep(pausaTentativaMs);
                        }
                    }
                    // Rejeição por duplicidade de NF-e: a nota já consta na SEFAZ.
                    // Em vez de mostrar a rejeição ao destinatário, consulta a chave
                    // na SEFAZ e adota o status real (autorizada/cancelada/inutilizada)
                    // gerando o XML Destinatário correspondente.
                    else if (RejeitadoPorDuplicidade(retornoSefaz[0]))
                    {
                        // ConsultarNFe is passed as the query and GerarXMLEnvioDestinatario as the
                        // generator for the destination XML. The loop then ends with whatever
                        // those calls left in xDoc.
                        AdotarSituacaoRealAposDuplicidade(chaveNF,
                            ConsultarNFe,
                            (chave, retorno) => GerarXMLEnvioDestinatario(chave, retorno));
                        break;
                    }
                    else
                    {
                        break;
                    }
                }

                // Runs after the loop whatever its outcome, adding the key to the final reply when
                // it has none.
                InjetarChaveNoRetorno(chaveNF);

                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Emissão da nota realizada com sucesso",
                    Model = xDoc.InnerXml.ToString()
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                // Before signing, no XML went out, so MontarRetornoNaoTransmitida builds the
                // reply. After signing, a retEnv is returned with the key, cStat 8888 and text
                // asking the user to wait 180 seconds before retrying.
                if (!transmitida)
                {
                    return new SingleResponse<string>(false, MontarRetornoNaoTransmitida(chaveNF, e.GetInnerMostExceptionMessage()));
                }
                return new SingleResponse<string>(false,
                    $"<retEnv><chNFe>{chaveNF}</chNFe><cStat>{8888}</cStat><xMotivo>Erro ao emitir a NFe: {e.GetInnerMostExceptionMessage()}. Por favor, aguarde 180 segundos e tente novamente.</xMotivo></retEnv>");
            }
        }

        public SingleResponse<string> ConsultarRecibo()
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Consultando o recibo da nota");
                // Item(0) is null when xDoc holds no nRec element, for example when the previous
                // reply was not a send receipt. Reading InnerText then throws, and the catch turns
                // it into a failure response.
                string nRec = xDoc.GetElementsByTagName("nRec").Item(0).InnerText;
                var retConsultaRecibo = NFe.ConsultarRecibo(nRec);

                xDoc.LoadXml(retConsultaRecibo);

                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Consulta do recibo realizada",
                    Model = retConsultaRecibo
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao consultar o recibo da nota: " + e.GetInnerMostExceptionMessage());
            }
        }

        public SingleResponse<string> ConsultarNFe(string chaveNFe)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Consultando NFe");

                // The key is trimmed for the length check but sent as given, so surrounding spaces
                // still reach ConsultarNF. A key of any other length never reaches SEFAZ.
                if (chaveNFe.Trim().Length == 44)
                {
                    var retornoConsulta = NFe.ConsultarNF(chaveNFe);
                    xDoc.LoadXml(retornoConsulta);
                    return new SingleResponse<string>
                    {
                        Message = descricaoTS + "Consulta NFe realizada",
                        Model = retornoConsulta
                    };
                }

                // Logs both the trimmed length and the raw value so invalid keys can be traced.
                Logger?.WriteError($"{descricaoTS}Consulta abortada: chave de acesso inválida (tamanho {chaveNFe.Trim().Length}, esperado 44). Chave recebida: '{chaveNFe}'.");

                // Returns a retEnv with cStat 7777 and the normal message, without setting Success
                // here, so callers must read cStat. xDoc keeps its previous content.
                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Consulta NFe realizada",
                    Model = $"<retEnv><cStat>{7777}</cStat><xMotivo>Erro ao consultar a NFe: Rejeição manual: Chave inválida</xMotivo></retEnv>"
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, PrefixoErroConsulta + e.GetInnerMostExceptionMessage());
            }
        }

        public SingleResponse<string> GerarXMLEnvioDestinatario(string chaveNFe, string retornoConsulta)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Gerando XML Destinatário");
                // Finds, in the log folder, the send XML for this key that matches the query
                // reply. It also reports the protocol digest and how many log files matched the
                // key; both are used in the messages below.
                var caminhoEnvioOrigem = LocalizarEnvioAutorizado(NFe.DiretorioLog, chaveNFe, retornoConsulta, out var digestProtNFe, out var candidatosChaveLog);
                if (IsNullOrEmpty(caminhoEnvioOrigem))
                {
                    var mensagemNaoLocalizado = MontarMensagemEnvioNaoLocalizado(chaveNFe, NFe.DiretorioLog, digestProtNFe, candidatosChaveLog);
                    Logger?.WriteError(mensagemNaoLocalizado);

                    return new SingleResponse<string>(false, mensagemNaoLocalizado);
                }

                Logger?.WriteInfo($"Componente NFe - XML de envio selecionado: {Path.GetFileName(caminhoEnvioOrigem)} (digest {digestProtNFe ?? "não informado na consulta"}, {candidatosChaveLog} candidato(s) para a chave)");

                var strLogEnvio = File.ReadAllText(caminhoEnvioOrigem);
                // The component writes the full processed NF-e to DiretorioXmlDestinatario as key
                // + "-nfe.xml", the same name ReadFile builds for non-contingency printing.
                var caminhoNFeProcCompleto = Path.Combine(NFe.DiretorioXmlDestinatario, chaveNFe + "-nfe.xml");
                // The component output passes through SanitizarXmlComponente before LoadXml. The
                // description string names the step in any message it produces.
                var retGerarXMLEnvioDestinatario = SanitizarXmlComponente(NFe.GerarXMLEnvioDestinatario(chaveNFe, strLogEnvio, retornoConsulta, caminhoNFeProcCompleto), "criação do XML destinatário da NFe");

                xDoc.LoadXml(retGerarXMLEnvioDestinatario);

                return new SingleResponse<string>
                {
                    Message = descricaoTS + "XML Destinatário NFe criado com sucesso",
                    Model = retGerarXMLEnvioDestinatario
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao tentar criar o XML destinatário da NFe: " + e.GetInnerMostExceptionMessage());
            }
        }

        public ResultadoOperacao ImprimirNFe(string xmlNFe, string chaveNFe, string impressora, bool contingencia = false)
        {
            var resultado = new ResultadoOperacao(false);
            try
            {
                Logger?.WriteInfo("Componente NFe - Realizando a impressão da NFe");

                // A non-empty key prints the saved file for that key, taken from the contingency
                // subfolder when contingencia is set. An empty key prints the XML passed in. A
                // null key takes the file branch because null differs from "".
                if (chaveNFe != "")
                {
                    NFe.ImprimirDanfe("00001", ReadFile(chaveNFe, !contingencia ? "-nfe" : "-nfe-contingencia", contingencia), "", impressora);
                }
                else
                {
                    NFe.ImprimirDanfe("00001", xmlNFe, "", impressora);
                }                

                return new ResultadoOperacao(true) { Mensagem = "Impressão da NFe realizada com sucesso.", InfoDados = "Info: Sucesso" };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ResultadoOperacao(false) { Mensagem = "Não foi possível realizar a impressão da NFe.", InfoDados = "Info: " + e.Message };
            }
        }

        public ResultadoOperacao ExportarNFePDF(string xmlNFe, string chaveNFe, bool contingencia = false)
        {
            var resultado = new ResultadoOperacao(false);
            try
            {
                if (chaveNFe != "")
                {
                    // Same choice between saved file and supplied XML as ImprimirNFe.
                    NFe.ExportarDanfe("00001", ReadFile(chaveNFe, !contingencia ? "-nfe" : "-nfe-contingencia", contingencia), "", 1, "");
                }
                else
                {
                    NFe.ExportarDanfe("00001", xmlNFe, "", 1, "");
                }

                resultado.Sucesso = true;
                return resultado;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ResultadoOperacao(false) { Mensagem = "Não foi possível exportar a NFe em formato PDF.", InfoDados = "Info: " + e.Message };
            }
        }

        public ResultadoOperacao VisualizarNFe(string xmlNFe, string chaveNFe, bool contingencia = false)
        {
            ResultadoOperacao resultado = new ResultadoOperacao(false);
            try
            {
                if (chaveNFe != "")
                {
                    // Same choice between saved file and supplied XML as ImprimirNFe.
                    NFe.VisualizarDanfe("00001", ReadFile(chaveNFe, !contingencia ? "-nfe" : "-nfe-contingencia", contingencia), "");
                }
                else
                {
                    NFe.VisualizarDanfe("00001", xmlNFe, "");
                }

                resultado.Sucesso = true;
                return resultado;
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new ResultadoOperacao(false) { Mensagem = "Não foi possível realizar a visualização da NFe.", InfoDados = "Info: " + e.Message };
            }
        }

        public ResultadoOperacao EnviarEmailNFe(string chaveNFe)
        {
            var resultado = new ResultadoOperacao(false);
            try
            {
                // The PDF attachment flag is set on the shared component before sending and stays
                // set for later calls that use it.
                NFe.AnexarDanfePDF = true;
                NFe.EnviarNotaDestinatario(chaveNFe, "", "");
                resultado.Sucesso = true;
                return resultado;
            }
            catch (Exception e)
            {
                return new ResultadoOperacao(false) { Mensagem = "Não foi possível enviar o email da NFe.", InfoDados = "Info: " + e.Message };
            }
        }

        public SingleResponse<string> CancelarNFe(CancelamentoParam param)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Cancelando da NFe");
                var dataAtual = DateTime.Now;
                // The event timestamp is formatted without an offset. The offset goes separately,
                // as the value ObterFusoHorarioValido returns for the parameter and the current
                // time.
                var fuso = ObterFusoHorarioValido(param.FusoHorario, dataAtual);

                var retCancel = NFe.CancelarNFeEvento(param.Chave, param.Protocolo, param.Justificativa, dataAtual.ToString("yyyy-MM-ddTHH:mm:ss"), 1, fuso);
                xDoc.LoadXml(retCancel);

                var statusEventoNFe = RetornaCodigoStatusSefaz(retCancel);
                // After such a status, the component's query reply replaces the event reply, so
                // Model and xDoc hold the query result rather than the rejection.
                if (Convert.ToInt16(statusEventoNFe[0]).In(573, 218)) // 573 e 218: cancelamento já registrado na SEFAZ. Para esses casos considere como uma consulta
                {
                    retCancel = NFe.ConsultarNF(param.Chave);
                    xDoc.LoadXml(retCancel);
                }

                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Cancelamento da nota realizado",
                    Model = retCancel
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao cancelar a nota: " + e.GetInnerMostExceptionMessage());
            }
        }

        public SingleResponse<string> InutilizarNF(ParametrosInutilizacaoNF paramInut)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Inutilizando NFe");
                // Model "55" is fixed and the CNPJ is the digits-only value from configuration.
                // Year, series and numbers are passed as their ToString text.
                var ret = NFe.InutilizarNF("", paramInut.Ano.ToString(), NFe.CNPJ, "55", paramInut.Serie.ToString(), paramInut.NotaInicial.ToString(), paramInut.NotaFinal.ToString(), paramInut.Justificativa);
                if (ret == null)
                {
                    // A null reply becomes a ResponseException caught below. A non-null reply is
                    // reparsed, so Model is xDoc's serialization rather than the raw string.
                    throw new ResponseException(ret);
                }

                xDoc.LoadXml(ret);

                return new SingleResponse<string>
                {
                    Message = descricaoTS + "Inutilização das NFes realizada com sucesso",
                    Model = xDoc.InnerXml.ToString()
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao tentar inutilizar NFes: " + e.GetInnerMostExceptionMessage());
            }
        }

        public SingleResponse<string> CalcularChaveInutilizacaoNF(ParametrosInutilizacaoNF paramInut)
        {
            try
            {
                Logger?.WriteInfo("Componente NFe - Calculando Chave Inutilização das notas");
                // Same arguments as InutilizarNF except the justification and the leading empty
                // argument. A null result is reported as a failure.
                var calcKey = NFe.CalculaChaveInutilizacao(paramInut.Ano.ToString(), NFe.CNPJ, "55", paramInut.Serie.ToString(), paramInut.NotaInicial.ToString(), paramInut.NotaFinal.ToString());
                if (calcKey == null)
                {
                    throw new ResponseException(calcKey);
                }

                return new SingleResponse<string>
                {
                    Message = descricaoTS + " Cálculo Chave Inutilização das NFes realizada com sucesso",
                    Model = calcKey
                };
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
                return new SingleResponse<string>(false, descricaoTS + "Ocorreu um erro ao tentar calcular a chave de inutilização das NFes: " + e.GetInnerMostExceptionMessage());
            }
        }

        /// <summary>
        /// Garante que o retorno da emissão traga a chave de acesso da NF
        /// emitida, acrescentando `<chNFe>` ao elemento raiz quando o
        /// retorno ainda não contém uma chave válida.
        /// </summary>
        private void InjetarChaveNoRetorno(string chaveNF)
        {
            try
            {
                // Nothing is injected without a 44-character key or without a root element, for
                // example after a failed load.
                if (IsNullOrEmpty(chaveNF) || chaveNF.Trim().Length != 44 || xDoc?.DocumentElement == null)
                {
                    return;
                }

                // Se já tem `<chNFe>` válido no retorno, não sobrescreve.
                var chNFeExistente = xDoc.GetElementsByTagName("chNFe");
                // Any chNFe element anywhere in the document whose trimmed text has 44 characters
                // counts, including ones in nested elements.
                for (var i = 0; i < chNFeExistente.Count; i++)
                {
                    if ((chNFeExistente[i].InnerText ?? "").Trim().Length == 44)
                    {
                        return;
                    }
                }

                // Preserva o namespace do elemento raiz.
                var nsUri = xDoc.DocumentElement.NamespaceURI;
                // Creating the element in the root's namespace avoids an empty xmlns declaration
                // on the new node when the root has a default namespace.
                var novoNo = string.IsNullOrEmpty(nsUri)
                    ? xDoc.CreateElement("chNFe")
                    : xDoc.CreateElement("chNFe", nsUri);
                novoNo.InnerText = chaveNF.Trim();
                // Appended as the last child of the root. Errors are only logged, so the emission
                // result is still returned.
                xDoc.DocumentElement.AppendChild(novoNo);

                Logger?.WriteInfo(descricaoTS + "Chave de acesso injetada no retorno da emissão: " + chaveNF.Trim());
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
            }
        }

        /// <summary>
        /// Varre as pastas de log em busca de um arquivo cujo nome contenha a
        /// chave NF-e de 44 dígitos correspondente ao CNPJ, série e número
        /// informados, e devolve essa chave.
        /// </summary>
        public string RecuperarChaveAcesso(string cnpj, int serie, int numero)
        {
            try
            {
                // A null CNPJ becomes empty and fails the 14-digit check, returning "".
                cnpj = (cnpj ?? "").RetornaNumerosApenas();
                if (cnpj.Length != 14)
                {
                    return "";
                }

                var codUF = RetornarCodigoUF(NFe.UF);
                // When RetornarCodigoUF yields nothing, any two digits are accepted as the state
                // code.
                var padraoUF = string.IsNullOrEmpty(codUF) ? @"\d{2}" : codUF;
                // Matches the 44-digit key layout: 2 UF digits, 4 year-month digits, the 14-digit
                // CNPJ, 2 model digits, the series padded to 3, the number padded to 9 and 10
                // trailing digits. For series 1 and number 123, the series and number part is
                // 001000000123. The lookarounds reject matches inside a longer run of digits, and
                // the doubled braces become literal quantifiers in the interpolated string.
                var regex = new Regex($@"(?<!\d){padraoUF}\d{{4}}{cnpj}\d{{2}}{serie:D3}{numero:D9}\d{{10}}(?!\d)");

                // The normal log folder is searched before the error log folder, only at top
                // level, and the first matching file name wins.
                string[] pastas = { NFe.DiretorioLog, NFe.DiretorioLogErro };
                foreach (var pasta in pastas)
                {
                    if (IsNullOrEmpty(pasta) || !Directory.Exists(pasta))
                    {
                        continue;
                    }

                    foreach (var arquivo in Directory.EnumerateFiles(pasta, "*.xml", SearchOption.TopDirectoryOnly))
                    {
                        var match = regex.Match(Path.GetFileName(arquivo));
                        if (match.Success)
                        {
                            Logger?.WriteInfo(descricaoTS + "Chave de acesso recuperada do arquivo de log: " + match.Value);
                            return match.Value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
            }

            return "";
        }

        /// <summary>
        /// Localiza a NF-e na SEFAZ recompondo a chave de acesso. Tenta
        /// primeiro com o tipo de emissão informado e, em caso de insucesso,
        /// recomputa com tpEmis=1 (Normal).
        /// </summary>
        public ResultadoLocalizacaoChave LocalizarChaveNaSefaz(ComposicaoChaveAcessoParam composicao)
        {
            // The UF code and model 55 are set on the object returned by Copiar, not on the
            // argument.
            var param = composicao.Copiar();
            param.CodigoUF = RetornarCodigoUF(NFe.UF);
            param.Modelo = 55;

            // The informed emission type is tried first, then type 1. When the informed type is
            // already 1, the array holds it twice.
            int[] tiposTentados = { param.TipoEmissao, 1 };
            return LocalizarChaveRecomposta(param, tiposTentados, ConsultarNFe, PrefixoErroConsulta);
        }

        /// <summary>
        /// Shared by ConsultarNFe and LocalizarChaveRecomposta so both report query errors with the
        /// same text.
        /// </summary>
        private string PrefixoErroConsulta => descricaoTS + "Ocorreu um erro ao consultar a NFe: ";

        /// <summary>
        /// Reads the debug config file as a DataSet and uses the first row of the first table. The
        /// component loads that file only when LoadArquivoConfigNFe is exactly "S" and the file
        /// path exists. A missing table or column throws inside the try and is logged and ignored,
        /// so initialization continues.
        /// </summary>
        private void VerificaLoadArquivoConfig()
        {
            string caminhoArquivoConfig = PathHelper.ArquivoDebugConfigFiscal;

            try
            {
                Logger?.WriteInfo($"Load Arquivo Config");
                if (File.Exists(caminhoArquivoConfig))
                {
                    DataSet ds = new DataSet();
                    ds.ReadXml(caminhoArquivoConfig);

                    string loadarquivoconfig = ds.Tables[0].Rows[0]["LoadArquivoConfigNFe"].ToString();
                    string caminhoarquivoconfig = ds.Tables[0].Rows[0]["CaminhoArquivoConfigNFe"].ToString();

                    if (loadarquivoconfig.Equals("S") && File.Exists(caminhoarquivoconfig))
                    {
                        NFe.LoadConfig(caminhoarquivoconfig);
                    }
                }
            }
            catch (Exception e)
            {
                Logger?.WriteException(e);
            }
        }
    }
}
