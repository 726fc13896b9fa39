/*
 * Resends an already issued NFC-e fiscal invoice and keeps the local records in step with the
 * result. GerenciarReenvioOnlineAsync is the entry point: it can confirm the invoice situation
 * first, builds the emission content, and then calls ReenviarNotaOnlineAsync. On the online path
 * it wraps that call by setting "NumeroAutomatico" to "0" before the call and "1" after it, then
 * queries the resent invoice and updates it locally. ReenviarNotaOnlineAsync registers a request
 * record, converts the content to Tx2, sends it online or through ReenviarNFViaComponente, and
 * closes the request with the status or the error message. The emiteNFViaComponente flag chooses
 * between the two paths everywhere, and progress messages go to the logger through Report.
 */
using Consumer.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Logs.Common;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Services.Fiscal.Info;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFCe;
using MelvoLix.NFe;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext,
                                        INotifyProgress<ProgressData>
    {
        #region Métodos

        /// <summary>
        /// Counts orders pending fiscal emission from the configured start-of-use date. Any
        /// exception is logged and returned inside a failed response instead of being thrown, so
        /// the caller always gets a response object.
        /// </summary>
        public SingleResponse<int?> PesquisarQtdeNotasEmitir()
        {
            try
            {
                return new SingleResponse<int?>(Db.PEDIDOS.ListarPendentesEmissaoFiscal(configNfce.DATAINICIALUSO).Count());

            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// Returns at once when there is no logger. Otherwise only data.Message is written, as an
        /// info line.
        /// </summary>
        private void InsertTextLog(ProgressData data)
        {
            if (Logger is null)
            {
                return;
            }

            LogEntry entrada = new LogEntry();
            Helper.CopyProperties(data, entrada);

            Logger?.WriteInfo(data.Message);
        }

        /// <summary>
        /// The INotifyProgress implementation. Every progress report ends up as a logger info line
        /// through InsertTextLog.
        /// </summary>
        public void Report(ProgressData data)
        {
            InsertTextLog(data);
        }

        /// <summary>
        /// Uses the default EntryStatus. memberName must be passed on explicitly: otherwise
        /// CallerMemberName on the inner overload would record "TraceMessage" instead of the real
        /// caller.
        /// </summary>
        private void TraceMessage(string message, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            TraceMessage(message, default, memberName);
        }

        private void TraceMessage(string message, EntryStatus status,
                                  [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            ProgressData data = new ProgressData(memberName, message);
            // The timestamp comes from srvDb.ObterDataHoraServidor, not from the local clock, so a
            // database call happens for every trace message.
            data.OcccuredAt = srvDb.ObterDataHoraServidor();
            data.Status = status;
            Report(data);
        }

        /// <summary>
        /// Logs one request as a block framed by two 20-dash lines, holding the URL, the
        /// authorization and, when present, the data, all under e.Origem. A null or empty Dados
        /// skips both data lines. The leading NewLine puts multi-line data below the "Dados:" line.
        /// </summary>
        private void NotificarSolicitacao(object sender, ConteudoSolicicaoEventArgs e)
        {
            string? dados = null;

            if (!string.IsNullOrEmpty(e.Dados))
            {
                dados = Environment.NewLine + e.Dados;
            }

            Report(new ProgressData(e.Origem, new string('-', 20)));
            Report(new ProgressData(e.Origem, "Url:" + e.Url));
            Report(new ProgressData(e.Origem, "Autorizacao:" + e.Autorizacao));

            if (dados != null)
            {
                Report(new ProgressData(e.Origem, "Dados:"));
                Report(new ProgressData(e.Origem, dados));
            }

            Report(new ProgressData(e.Origem, new string('-', 20)));
        }
        #endregion

        /// <summary>
        /// Sends one resend and always tries to leave its request record updated: finalized with a
        /// status on success, or carrying the error message on failure. Errors come back as failed
        /// responses and are not thrown.
        /// </summary>
        private async Task<SingleResponse<RetornoReenvioNFCe>> ReenviarNotaOnlineAsync(ParametroServicoComponenteNFCe paramSrvCompoTS,
                                                                                       ParametroServicoGalroNix paramServico,
                                                                                       ReenvioParametroNFCe paramReenvio,
                                                                                       ConteudoEmissao conteudo)
        {
            // codsolic stays null until Adicionar succeeds. If Adicionar itself throws, the cast
            // in the cleanup block throws too, and that is caught and logged there.
            long? codsolic = default;
            // Tells the code after the try/catch whether the request was already closed. While it
            // is false, the cleanup block updates the request with the error message.
            bool finalizousolicitacao = false;
            string? mensagem = null;
            SingleResponse<RetornoReenvioNFCe> response;

            IExecutionResponse respostasolicitacao;
            GeradorTx2 geradortx2;
            AmbienteNFCe? ambienteonline = null;

            try
            {
                // NF-e and NFC-e models use GeradorTx2NFeNFCe; any other model falls to
                // GeradorTx2Sat.
                if (paramReenvio.ModeloFiscal.VerificarNFeNFCe())
                {
                    geradortx2 = new GeradorTx2NFeNFCe();
                }
                else
                {
                    geradortx2 = new GeradorTx2Sat();
                }
                geradortx2.Conteudo = conteudo;

                // The request is registered before anything is sent. When registration fails, the
                // method returns straight from inside the try, so the cleanup block after it never
                // runs and no request is touched.
                var responsecodsolic = srvSolicitacao.Adicionar(AcoesNF.Reenviar, conteudo);

                if (!responsecodsolic.Success)
                {
                    return responsecodsolic.ToSingleResponse<RetornoReenvioNFCe>();
                }
                codsolic = responsecodsolic.Model;

                if (!emiteNFViaComponente)
                {
                    // The online environment and its authorization are needed only on the online
                    // path. On the component path ambienteonline stays null and is never used.
                    ambienteonline = MelvoLix.NFCe.FactoryNFCe.SelecionarAmbienteOnline(paramServico.TipoAmbiente, modeloDocumentoFiscal);
                    ambienteonline.Autorizacao = paramServico.ObterAutorizacao();
                }

                DadosEnvioNFCe dadosenvio = new DadosEnvioNFCe()
                {
                    ConteudoTx2 = geradortx2.ConverterParaTx2(emiteNFViaComponente),
                };

                // The Tx2 text is logged between start and end markers before sending, so it stays
                // in the log even when the send fails.
                Logger?.WriteInfo("Conteúdo TX2 - Início");
                Logger?.WriteInfo(Environment.NewLine + dadosenvio.ConteudoTx2);
                Logger?.WriteInfo("Conteúdo TX2 - Fim" + Environment.NewLine);

                if (!emiteNFViaComponente)
                {
                    // Group and Cnpj are filled only for the online service. The component
                    // receives just the Tx2 text.
                    dadosenvio.Grupo = paramServico.Grupo;
                    dadosenvio.Cnpj = paramServico.Cnpj;

                    response = await new ServicoTSNFCe(Logger).ReenviarAsync(ambienteonline, dadosenvio);
                }
                else
                {
                    response = ReenviarNFViaComponente(paramSrvCompoTS, conteudo, dadosenvio);
                }

                // ReenviarNFViaComponente can return a successful response whose Model.Sucesso is
                // false, for example when its return XML could not be handled. This turns that
                // case into a failure with the component's message, so both paths reach the same
                // throw below.
                if (emiteNFViaComponente && response.Success && !response.Model.Sucesso)
                {
                    response = new SingleResponse<RetornoReenvioNFCe>(false, response.Model.Mensagem);
                }

                if (!response.Success)
                {
                    // Throwing routes every failure to the ResponseException catch, which keeps
                    // the message for the request update.
                    throw new ResponseException(response);
                }

                Logger?.WriteInfo("Retorno: " + response.Model.MensagemOriginal);

                // A successful resend closes the request with the returned status code and
                // original message.
                SolicitacaoParam solicitacao = new SolicitacaoParam()
                {
                    CodigoStatus = response.Model.CodigoStatus,
                    Mensagem = response.Model.MensagemOriginal,
                    Finalizar = true,
                };

                // codsolic is set by now, because a failed Adicionar already returned.
                respostasolicitacao = srvSolicitacao.Atualizar((long)codsolic!, solicitacao);
                if (!respostasolicitacao.Success)
                {
                    throw new ResponseException(respostasolicitacao);
                }

                // Set only after the request update succeeds. If that update fails, the throw
                // leaves the flag false and the cleanup block retries with the error message.
                finalizousolicitacao = true;
                response.Message = string.Format("Nota fiscal {0} - {1} reenviada com sucesso!", conteudo.nNF_B08, conteudo.serie_B07);
            }
            catch (ResponseException ex)
            {
                // A ResponseException keeps its message as is. The general catch below instead
                // prefixes the note number and series to the innermost exception message.
                Logger?.WriteError(ex, "Response");
                mensagem = ex.Message;
                response = new SingleResponse<RetornoReenvioNFCe>(false, mensagem);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                mensagem = string.Format("Não foi possível reenviar a nota {0} - Série {1}: ", conteudo.nNF_B08, conteudo.serie_B07) + ex.GetInnerMostExceptionMessage();
                response = new SingleResponse<RetornoReenvioNFCe>(false, mensagem);
            }

            //caso a solicitação não teve sido atualizada
            if (!finalizousolicitacao)
            {
                // The cleanup update sends only Mensagem, with neither Finalizar nor a status. Its
                // own failures are only logged, so the response built above is still the one
                // returned.
                try
                {
                    SolicitacaoParam solicitacao = new SolicitacaoParam()
                    {
                        Mensagem = mensagem,
                    };

                    respostasolicitacao = srvSolicitacao.Atualizar((long)codsolic!, solicitacao);
                    if (!respostasolicitacao.Success)
                    {
                        Logger?.WriteResponse(respostasolicitacao);
                    }
                }
                catch (Exception ex)
                {
                    Logger?.WriteError(ex, "Atualização de solicitação");
                }
            }

            return response;
        }

        /// <summary>
        /// Runs the whole resend for one stored invoice identified by codNFInfo. Every failure
        /// comes back as a response, and the result at the end is chosen by a fixed order of
        /// precedence.
        /// </summary>
        public async Task<IExecutionResponse> GerenciarReenvioOnlineAsync(ParametroServicoComponenteNFCe paramSrvCompoTS,
                                                                          ParametroServicoGalroNix paramServico,
                                                                          ReenvioParametroNFCe paramReenvio,
                                                                          long codNFInfo)
        {
            ExecutionResponse? respostaconfiguracao = null;
            IExecutionResponse? respostaatualizacao = null;
            SingleResponse<RetornoConsultaNF>? respostaconsulta = null;
            ModoParametroNFCe modoParametro;

            // The situation is checked before any resend unless the caller marks it as confirmed.
            // A missing InfoReenvio passes 0 as the invoice code.
            if (!paramReenvio.SituacaoConfirmada)
            {
                var respostasituacao = await ConfirmarSituacaoAntesDoReenvioAsync(paramSrvCompoTS,
                                                                                  paramReenvio.InfoReenvio?.CodigoNotaFiscal ?? 0,
                                                                                  paramReenvio.TipoEmissao);

                if (!respostasituacao.Success)
                {
                    return respostasituacao;
                }
            }

            //pesquisar a nota fiscal
            var responseconteudo = srvConteudo.GerarConteudoEnvio(codNFInfo, paramReenvio);

            if (!responseconteudo.Success)
            {
                // The failure is carried in a SingleResponse<NotaSalvaViewModel>, which the method
                // returns as IExecutionResponse.
                return responseconteudo.ToSingleResponse<NotaSalvaViewModel>();
            }
            ConteudoEmissao conteudo = responseconteudo.Model;


            SingleResponse<RetornoReenvioNFCe> respostareenvio;
            if (!emiteNFViaComponente)
            {
                // On the online path the content carries the SaaS group expected by the online
                // model.
                conteudo.ConteudoModelo = new ConteudoModeloNFCe() { GrupoSaaS = paramServico.Grupo };

                modoParametro = new ModoParametroNFCe();
                modoParametro.Parametros.Add(new KeyValuePair<string, string>("NumeroAutomatico", "0"));

                // If setting "NumeroAutomatico" to "0" fails, nothing is sent and that response is
                // returned.
                respostaconfiguracao = await AtualizarConfiguracaoOnlineAsync(paramServico, modoParametro);

                if (!respostaconfiguracao.Success)
                {
                    return respostaconfiguracao;
                }

                respostareenvio = await ReenviarNotaOnlineAsync(paramSrvCompoTS, paramServico, paramReenvio, conteudo);

                modoParametro = new ModoParametroNFCe();
                modoParametro.Parametros.Add(new KeyValuePair<string, string>("NumeroAutomatico", "1"));

                // Setting the value back to "1" runs whatever the resend result was, because
                // ReenviarNotaOnlineAsync returns instead of throwing. This result overwrites
                // respostaconfiguracao and is checked first at the end.
                respostaconfiguracao = await AtualizarConfiguracaoOnlineAsync(paramServico, modoParametro);
            }
            else
            {
                respostareenvio = await ReenviarNotaOnlineAsync(paramSrvCompoTS, paramServico, paramReenvio, conteudo);
            }

            // The invoice is updated locally only after a successful resend. After a failed
            // resend, the failed resend response is returned unless the restore of
            // "NumeroAutomatico" to "1" also failed; in that case the restore failure is returned
            // instead.
            if (respostareenvio.Success)
            {
                if (!emiteNFViaComponente)
                {
                    Logger?.WriteInfo("Consulta via NS");

                    //consutar nota gerada pela TS
                    var respcons = new ConsultaParametroNFCe();
                    // The query asks for the model's fields, filtered by access key, by lot number
                    // as codnf, and by situation AUTORIZADA. A null NumeroLote passes a null
                    // filter value.
                    respcons.Campos.AddRange(MelvoLix.Commom.CamposNF.SelecionarCamposConsulta(modeloDocumentoFiscal));
                    respcons.Filtros.Add(new KeyValuePair<string, string>("chave", respostareenvio.Model.Chave));
                    respcons.Filtros.Add(new KeyValuePair<string, string>("codnf", respostareenvio.Model.NumeroLote?.ToString()));
                    respcons.Filtros.Add(new KeyValuePair<string, string>("situacao", "AUTORIZADA"));

                    respostaconsulta = await ConsultarNotaOnlineAsync(paramServico, respcons);

                    if (respostaconsulta.Success)
                    {
                        // Only the first item is used. An empty result becomes a failed response
                        // that names the key; it is not an exception.
                        DadosNFViewModel? consultaconvertida = respostaconsulta.Model.Itens.FirstOrDefault();

                        if (consultaconvertida is null)
                        {
                            respostaatualizacao = new ExecutionResponse(false, "Reenvio concluído, porém a consulta não retornou a nota " + respostareenvio.Model.Chave + " para atualização.");
                        }
                        else
                        {
                            // Requires a non-null InfoReenvio at this point. The local situation
                            // is derived by VerificarSituacaoNeverStop from the queried data.
                            respostaatualizacao = AtualizarNota(paramReenvio.InfoReenvio!.CodigoNotaFiscal,
                                                                paramReenvio.CodigoUsuario,
                                                                "Reenvio",
                                                                consultaconvertida,
                                                                VerificarSituacaoNeverStop(consultaconvertida));
                        }
                    }
                }
                else
                {
                    Logger?.WriteInfo("Consulta via Componente");

                    // The component path does no query. The record is built from the resend return
                    // and the emission content, with the situation fixed to "AUTORIZADA". That
                    // holds here because a successful component resend implies status 100 or 150.
                    DadosNFViewModel consultaconvertida = new DadosNFViewModel()
                    {
                        Chave = respostareenvio.Model.Chave,
                        Situacao = SituacoesNFCe.Autorizada.ToString().ToUpper(),
                        CodStat = respostareenvio.Model.CodigoStatus,
                        NumeroProtocolo = respostareenvio.Model.NumeroProtocolo,
                        DataEmissao = conteudo.dhEmi_B09.DateTime,
                        ValorTotal = conteudo.vNF_W16
                    };

                    respostaatualizacao = AtualizarNota(paramReenvio.InfoReenvio!.CodigoNotaFiscal, paramReenvio.CodigoUsuario, "Reenvio",
                                                        consultaconvertida, VerificarSituacaoSemModoEntrada(consultaconvertida));
                }
            }

            // Order of precedence: a failed restore of "NumeroAutomatico" to "1", then a failed
            // lookup, then a failed local update, then the resend result. For example, if the
            // resend and the lookup succeed but AtualizarNota fails, the AtualizarNota response is
            // returned.
            if (respostaconfiguracao != null && !respostaconfiguracao.Success)
            {
                return respostaconfiguracao;
            }

            // A failed lookup leaves respostaatualizacao null, so the lookup error is returned
            // here instead of the resend result.
            if (respostaconsulta != null && !respostaconsulta.Success)
            {
                return respostaconsulta.ToExecutionResponse();
            }

            if (respostaatualizacao != null && !respostaatualizacao.Success)
            {
                return respostaatualizacao;
            }

            return respostareenvio.ToExecutionResponse();
        }

        /// <summary>
        /// Sends the Tx2 content through the locally installed component as a resend with
        /// contingency disabled, then interprets the returned XML. On an authorized status it may
        /// print and saves the XML. Every failure comes back as a failed response and is never
        /// thrown.
        /// </summary>
        public SingleResponse<RetornoReenvioNFCe> ReenviarNFViaComponente(ParametroServicoComponenteNFCe paramSrvCompoTS,
                                                                          ConteudoEmissao conteudo,
                                                                          DadosEnvioNFCe dados)
        {
            string? mensagem = default;

            try
            {
                // A null parameter means the component is not installed. The throw reaches the
                // general catch, which prefixes the note number and series to the message.
                if (paramSrvCompoTS == null)
                {
                    throw new Exception("O Componente Fiscal NFCe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");
                }

                XmlDocument xDoc = new XmlDocument();
                ComponenteNFCe ComponenteNFCe = new ComponenteNFCe(paramSrvCompoTS, Logger);
                // The component is configured for the current station. ThrowWhenFalse turns a
                // failed initialization into an exception.
                var dicConfig = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                ComponenteNFCe.Inicializar(dicConfig).ThrowWhenFalse();
                ParamEmissaoNFCe param = new ParamEmissaoNFCe()
                {
                    Conteudotx2 = dados.ConteudoTx2,
                    ReenvioNF = true,
                    PermitirContingencia = false,
                };
                var retorno = ComponenteNFCe.EmitirNFCe(param);
                // The returned XML is read from the component's xDoc after EmitirNFCe, not from
                // retorno.
                xDoc = ComponenteNFCe.xDoc;

                if (retorno is null || !retorno.Success)
                {
                    throw new ResponseException(retorno);
                }

                // These defaults describe a return that could not be handled. When parsing fails
                // they are returned inside a successful response with Sucesso false, which
                // ReenviarNotaOnlineAsync turns into a failure.
                var retornoreenvio = new RetornoReenvioNFCe()
                {
                    Sucesso = false,
                    TipoErro = "Tipo de retorno inválido",
                    Mensagem = "Não possível realizar o tratamento do retorno.",
                    MensagemOriginal = xDoc.InnerXml.ToString(),
                };

                TratamentoRetornoEnvioComponente tratamentoretorno = new TratamentoRetornoEnvioComponente(Logger, xDoc.InnerXml.ToString());

                //faz o tratamento do retorno de um reenvio da nota fiscal
                var respostaretorno = tratamentoretorno.TratarRetornoEnvioComponente();

                if (!respostaretorno.Success || respostaretorno.Model is null)
                {
                    return new SingleResponse<RetornoReenvioNFCe>(retornoreenvio);
                }

                // NumeroLote takes the protocol's CodigoAleatorioProtocolo. That value is later
                // used as the codnf filter only on the online path.
                retornoreenvio.NumeroLote = respostaretorno.Model.CodigoAleatorioProtocolo;
                retornoreenvio.Chave = respostaretorno.Model.ChaveAcesso;
                retornoreenvio.NumeroProtocolo = respostaretorno.Model.NumeroProtocolo;
                retornoreenvio.CodigoStatus = respostaretorno.Model.CodigoStatus;
                retornoreenvio.Mensagem = respostaretorno.Model.MensagemStatus;

                // Only status codes 100 and 150 count as success. Any other code, for example 204,
                // gives "Não foi possível reenviar a nota N - Série S: 204 - message" and a failed
                // response.
                if (retornoreenvio.CodigoStatus == 100 || retornoreenvio.CodigoStatus == 150)
                {
                    retornoreenvio.TipoErro = "";
                    retornoreenvio.Sucesso = true;
                    // A success status alone does not save or print anything. That happens only
                    // when VerificarAutorizacao reports Autorizada for the model.
                    SituacoesNFCe situacaonf = CupomFiscalHelper.VerificarAutorizacao(respostaretorno.Model.CodigoStatus,
                                                                                      respostaretorno.Model.MensagemStatus,
                                                                                      modeloDocumentoFiscal);

                    //salvar Xml
                    if (situacaonf == SituacoesNFCe.Autorizada)
                    {
                        using ServiceFactory servicedb = new ServiceFactory(Logger, DbSettings);
                        // The factory is disposed by the using declaration when this block ends,
                        // after the XML is saved.
                        var nfconfigservice = servicedb.CriarNFConfigService();

                        //recupera as configurações
                        var response = nfconfigservice.SelecionarConfigEstacao(codigoEstacao);
                        bool imprimirAutomaticamente = Helper.ToBoolean(Helper.ToInt16(response.Model.ImpressaoAutomaticaNFCe));
                        // A null directory setting is passed on as null, so an authorized
                        // invoice is not reported as a failed resend.
                        string? diretorioXmlDestinatario = response.Model.DiretorioXmlDestinatarioNFCe?.ToString();

                        //irá imprimir se a flag estiver ativada (True) ou se ela estiver nula (null), execução para versões anteriores da aplicação
                        //que não possuiam a opção de imprimir sempre.
                        if (imprimirAutomaticamente || response.Model.ImpressaoAutomaticaNFCe == null)
                        {
                            //Chamar rotina de impressão da NFCe
                            Imprimir(paramSrvCompoTS, default, respostaretorno.Model.ChaveAcesso, false, TipoBuildEnum.Estacao);
                        }

                        //gravar carimbo na tabela NF, no caso de NFCe
                        NFXml nfxml = new NFXml()
                        {
                            CodigoEstacao = codigoEstacao,
                            ModeloDocumentoFiscal = Helper.ToInt16(ModelosDocFiscal.NFCe),
                            SituacaoNF = Helper.ToInt16(situacaonf),
                            CodigoPedido = Helper.ToInt32(conteudo.CodigoPedido),
                        };
                        // The XML record holds station, NFC-e model, situation and order. It is
                        // passed with the access key and the destination folder, plus the
                        // component flag, to SalvarXmlNF.
                        ParamSalvarXmlNF paramSalvarxml = new ParamSalvarXmlNF()
                        {
                            EmiteViaComponente = emiteNFViaComponente,
                            ChaveAcesso = respostaretorno.Model.ChaveAcesso,
                            PastaXml = diretorioXmlDestinatario,
                            TipoXml = CYSAREX.Componente.Fiscal.TiposExtensaoXmlNF.AutorizadaNFCe,
                            NFXml = nfxml,
                        };

                        //cria a camada de serviço
                        NFService srvnfe = new NFService(Logger, DbSettings);

                        var response2 = srvnfe.SalvarXmlNF(paramSalvarxml);

                        // A failed XML save is only logged. The resend is still reported as
                        // successful.
                        if (!response2.Success)
                        {
                            Logger?.WriteResponse(response2);
                        }

                        srvnfe.Dispose();
                    }

                    // The success log line includes the note number, the series and the full
                    // original return XML.
                    var retornosucesso = new SingleResponse<RetornoReenvioNFCe>(retornoreenvio);
                    Logger?.WriteInfo(string.Format("Reenvio da nota {0} -Série {1}: ", conteudo.nNF_B08, conteudo.serie_B07) +
                                      retornosucesso.Model.MensagemOriginal);

                    return retornosucesso;
                }
                else
                {
                    // The message carries the note number, series, status code and status message,
                    // and the same text is logged as info.
                    mensagem = string.Format("Não foi possível reenviar a nota {0} - Série {1}: {2} - {3}",
                                             conteudo.nNF_B08,
                                             conteudo.serie_B07,
                                             retornoreenvio.CodigoStatus,
                                             retornoreenvio.Mensagem);

                    var retornoerro = new SingleResponse<RetornoReenvioNFCe>(false, mensagem);
                    Logger?.WriteInfo(mensagem);

                    return retornoerro;
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteError(ex, "Response");
                // A ResponseException message is passed on unchanged. That includes the
                // component's own error when EmitirNFCe fails.
                mensagem = ex.Message;
                var retornoerro = new SingleResponse<RetornoReenvioNFCe>(false, mensagem);
                return retornoerro;
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                // Any other exception, including the not-installed check and a failed
                // initialization, is reported with the note number and series prefixed to the
                // innermost exception message.
                mensagem = string.Format("Não foi possível reenviar a nota {0} - Série {1}: ", conteudo.nNF_B08, conteudo.serie_B07) +
                           ex.GetInnerMostExceptionMessage();
                var retornoerro = new SingleResponse<RetornoReenvioNFCe>(false, mensagem);
                return retornoerro;
            }
        }
    }
}
