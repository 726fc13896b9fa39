/*
 * Issues an NFC-e and records the result. EmitirAsync builds the content to send and, unless this
 * is a resend, checks the previous note with SEFAZ. It then registers a send request (solicitação)
 * and sends the note either through the NeverStop service or through the local component. The
 * return is parsed into a status and an access key, and ArmazenarDadosNota stores the note. The
 * shared emiteNFViaComponente flag picks the send path and also changes error handling, printing
 * and XML saving. If the flow stops after the request is registered and before it is finalized,
 * the request is updated with a message. Imprimir prints the DANFE for a given access key or a
 * stored note code through the same two paths.
 */
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using Consumer.Services.Pedido;
using Consumer.Services.Geral;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Resultados;
using MelvoLix.NFCe;
using MelvoLix;
using MelvoLix.NFe;
using Consumer.Common;
using Consumer.Services.Fiscal.Info;
using Consumer.CommonObjects.Progress;
using static MelvoLix.NFCe.NeverStop;
using Consumer.CommonObjects.Logging;
using Consumer.Core.Json;
using Consumer.Providers.Application;
using Consumer.Resources;
using Consumer.Resources.Services;
using CYSAREX.Componente.Fiscal;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions;
using CYSAREX.Componente.Fiscal.NFCe;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.NFConfigModels;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>
    /// Trata todos os serviços de NFCe
    /// </summary>
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        private CONFIG config;
        private CONFIGNFCE configNfce;
        private DbService srvDb;
        private LogGeralService srvLogGeral;
        private PedidoService srvPedido;
        private ConteudoService srvConteudo;
        private InfoService srvInfo;
        private SolicitacaoService srvSolicitacao;
        /// <summary>
        /// Used for printing when emiteNFViaComponente is false.
        /// </summary>
        private NeverStop srvNeverStop;
        /// <summary>
        /// Supplies the component configuration dictionary for the current station; Imprimir may
        /// override its DiretorioXmlDestinatarioNFCe entry before initializing the component.
        /// </summary>
        private ParametrosComponenteTS parametrosComponenteTS;
        private EstacaoService srvEstacao;
        /// <summary>
        /// Station code used to pick the station's NF configuration (automatic printing, XML
        /// folder, receipt printer) and the component parameters.
        /// </summary>
        private short codigoEstacao;
        /// <summary>
        /// Passed to access-key parsing and to the authorization check, so both read the return by
        /// the same document model.
        /// </summary>
        private ModelosDocumentoFiscal modeloDocumentoFiscal;
        /// <summary>
        /// Selects the send and print path: false uses the NeverStop service and its raw return
        /// text; true uses the component, which also triggers printing and XML saving after
        /// authorization or cancellation.
        /// </summary>
        private bool emiteNFViaComponente;

        /// <summary>
        /// Converts a parsed send return into an NFCeModeloExtendido row and saves it through
        /// SalvarNota. It returns the saved code and the given situation, or a failed response if
        /// saving fails or any exception is thrown. EmitirAsync calls it with a null code, so a new
        /// note row is written.
        /// </summary>
        private SingleResponse<NotaSalvaViewModel> ArmazenarDadosNota(long? codigoNota,
            ConteudoEmissao conteudo, RetornoEnvioNota retornoEnvio, SituacoesNFCe situacao)
        {
            try
            {
                // Splits the returned access key into number, series and random code according to
                // the document model; these parts feed the saved row below.
                var chaveAcessoNota = ChaveAcessoNF.Parse(Logger, retornoEnvio.ChaveAcesso, modeloDocumentoFiscal);

                // On the component path the return may carry no key, so a substitute key is built
                // to keep the row's key, number and series filled.
                if (emiteNFViaComponente && string.IsNullOrEmpty(chaveAcessoNota.Chave))
                {
                    Logger?.WriteInfo(
                        $"Emissão via componente sem chave de acesso no retorno. Gravando placeholder para nNF {conteudo.nNF_B08}/série {conteudo.serie_B07}.");

                    // Example: CNPJ 12345678000199, nNF 15 and series 1 give the key
                    // 12345678000199151. The null-conditional on BlocoC leaves the CNPJ part empty
                    // when BlocoC is null.
                    chaveAcessoNota.Chave = $"{conteudo.BlocoC?.CNPJ_C02}{conteudo.nNF_B08}{conteudo.serie_B07}";
                    chaveAcessoNota.Numero = conteudo.nNF_B08;
                    chaveAcessoNota.Serie = conteudo.serie_B07;
                }

                // CodigoPedido.Value throws if the content has no order code; the catch below
                // turns that into a failed response.
                var notaSalva = new NFCeModeloExtendido
                {
                    Codigo = codigoNota,
                    CodigoNFInfo = conteudo.CodigoNFInfo,
                    CodigoPedido = conteudo.CodigoPedido.Value,
                    DataHoraEmissao = conteudo.dhEmi_B09.DateTime,
                    CodigoNumericoAleatorio = chaveAcessoNota.CodigoNumericoAleatorio,
                    Serie = chaveAcessoNota.Serie,
                    Numero = chaveAcessoNota.Numero,
                    ChaveAcesso = chaveAcessoNota.Chave,
                    SituacaoNFCe = (short) situacao,
                    TipoEmissao = (short) conteudo.tpEmis_B22,
                    Subtotal = conteudo.vProd_W07,
                    Acrescimo = conteudo.vOutro_W15,
                    Desconto = conteudo.vDesc_W10,
                    Valor = conteudo.vNF_W16,
                    NumeroProtocolo = retornoEnvio.NumeroProtocolo ?? ""
                };

                var resSalvarNota = SalvarNota(notaSalva);
                if (!resSalvarNota.Success)
                {
                    Logger?.WriteResponse(resSalvarNota);
                    return resSalvarNota.ToSingleResponse<NotaSalvaViewModel>();
                }

                var notaSalvaVM = new NotaSalvaViewModel
                {
                    Codigo = resSalvarNota.Model,
                    Situacao = situacao
                };

                return new SingleResponse<NotaSalvaViewModel>() { Model = notaSalvaVM };
            }
            catch (Exception ex)
            {
                // Every exception in this method becomes a failed response with the innermost
                // exception message, so callers only need to check Success.
                var res = new SingleResponse<NotaSalvaViewModel>(false,
                    $"Erro ao registrar evento de autorização: {ex.GetInnerMostExceptionMessage()}");

                Logger?.WriteError(ex);

                return res;
            }
        }

        /// <summary>
        /// Emitir a nota
        /// </summary>
        /// <param name="paramSrvCompoTS"></param>
        /// <param name="paramServicoNS"></param>
        /// <param name="paramEnvio"></param>
        /// <param name="codNFInfo"></param>
        /// <param name="confirmarContingencia"></param>
        /// <returns></returns>
        public async Task<SingleResponse<NotaSalvaViewModel>> EmitirAsync(
            ParametroServicoComponenteNFCe paramSrvCompoTS,
            ParametroServicoNeverStop paramServicoNS,
            EnvioParametroNFCe paramEnvio,
            long codNFInfo,
            Func<string, string, bool> confirmarContingencia = null)
        {
            // Set only after the request has been updated with the send result; if still false,
            // the block after the catches records a message on the request.
            var finalizousolicitacao = false;
            SingleResponse<string> respostaenvio = null;

            SingleResponse<NotaSalvaViewModel> resultado;
            IExecutionResponse rgeneric;
            // Message written to the request when the flow does not finish; each catch overwrites
            // it, and it is cleared on a normal finish.
            string nresp = "";

            // Stays null until the request is registered, so failures before that point skip the
            // request update at the end.
            long? codsolic = null;

            try
            {
                Logger?.WriteInfo("Gerar Conteudo Envio");
                var resConteudo = srvConteudo.GerarConteudoEnvio(codNFInfo, paramEnvio);
                if (!resConteudo.Success)
                {
                    return resConteudo.ToSingleResponse<NotaSalvaViewModel>();
                }

                var conteudo = resConteudo.Model;

                if (!paramEnvio.Reenvio)
                {
                    // The previous-note check is skipped on a resend. The order code is converted
                    // to int for this call.
                    var valid = await ValidarNotaAnteriorNaSefazAsync(paramSrvCompoTS, CALVONO.Common.Helper.ToInt32(conteudo.CodigoPedido));
                    if (!valid.Success)
                    {
                        return valid.ToSingleResponse<NotaSalvaViewModel>();
                    }
                }
                
                Logger?.WriteInfo("Solicitação->Adicionar");
                // The request is registered before sending, so its code is available to record
                // either the final status or a failure message.
                var rcs = srvSolicitacao.Adicionar(AcoesNF.Enviar, conteudo);
                if (!rcs.Success)
                    return rcs.ToSingleResponse<NotaSalvaViewModel>();

                codsolic = rcs.Model;

                var paramSolicEnv = new SolicitacaoEnvioParam
                {
                    ParamServicoNS = paramServicoNS,
                    ParamSrvCompoTS = paramSrvCompoTS,
                    Conteudo = conteudo,
                    ModeloDocFiscal = paramEnvio.ModeloFiscal,
                    ConfirmarContingencia = confirmarContingencia,
                    EmissaoEmLote = paramEnvio.EmissaoEmLote
                };

                respostaenvio = await SolicitarEnvioAsync(paramSolicEnv);
                // Se a contingência tiver sido acionada via componente,
                // mesmo com Erro, a contingência será tratada depois
                if (!respostaenvio.Success && !emiteNFViaComponente)
                {
                    // ResponseException carries the failed response; the matching catch converts
                    // it into the method's result.
                    throw new ResponseException(respostaenvio);
                }

                Logger?.WriteInfo("Retorno Solicitação Envio: " + respostaenvio.Model);

                //trata retorno original da SEFAZ - obtém tipos de erro, mensagens de status, chae de acesso etc.
                SingleResponse<RetornoEnvioNota> resenvio;

                if (!emiteNFViaComponente)
                {
                    Logger?.WriteInfo("Tratar Retorno Envio via NS");
                    var tratamento = new TratamentoRetornoEnvio(Logger, respostaenvio.Model);
                    // The NeverStop return is a text result split on semicolons into status code,
                    // message and access key.
                    resenvio = tratamento.TratarRetornoEnvio(SeparadoresResultado.PontoVirgula);
                }
                else
                {
                    Logger?.WriteInfo("Tratar Retorno Envio via Componente");
                    if (string.IsNullOrEmpty(respostaenvio?.Model))
                    {
                        // If the component gave no return text, its error message is parsed
                        // instead so the parser still gets the failure details.
                        respostaenvio.Model = respostaenvio.ErrorMessage;
                    }

                    var tratamento = new TratamentoRetornoEnvioComponente(Logger, respostaenvio.Model);
                    resenvio = tratamento.TratarRetornoEnvioComponente();
                }

                if (!resenvio.Success)
                {
                    throw new ResponseException(resenvio);
                }

                // A successful parse with no model is treated as an invalid return and handled
                // like any other ResponseException.
                if (resenvio.Model is null)
                {
                    throw new ResponseException("Resposta do tratamento de envio inválida!");
                }

                Logger?.WriteInfo("Verificar Autorizacao");
                // The situation is derived from the status code and message for this document
                // model; it decides printing, storage and which errors are thrown below.
                var situacao = CupomFiscalHelper.VerificarAutorizacao(
                    resenvio.Model.CodigoStatus, 
                    resenvio.Model.MensagemStatus, 
                    modeloDocumentoFiscal);
                if (emiteNFViaComponente)
                {
                    // Only authorized or cancelled notes are printed and have their XML saved on
                    // the component path; other situations go straight to storage.
                    if ((situacao == SituacoesNFCe.Autorizada) || (situacao == SituacoesNFCe.Cancelada))
                    {
                        var serviceFactory = new ServiceFactory(Logger, DbSettings);

                        var res = serviceFactory.CriarNFConfigService().SelecionarConfigEstacao(this.codigoEstacao);

                        // The automatic-print setting is read as a number and then as a boolean,
                        // so a nonzero value enables printing.
                        bool ImprimirNota = CALVONO.Common.Helper.ToBoolean(CALVONO.Common.Helper.ToInt16(res.Model.ImpressaoAutomaticaNFCe));
                        string diretorioxmldestinatario = res.Model.DiretorioXmlDestinatarioNFCe?.ToString();
                        Logger?.WriteInfo("Imprimir via componente");
                        // A null setting is also treated as print, so stations without this
                        // setting still print.
                        if (ImprimirNota ||
                            res.Model.ImpressaoAutomaticaNFCe == null)
                        {
                            // Passing codigoNota 0 together with an access key makes Imprimir use
                            // the key directly and skip the database lookup. The cancelled
                            // situation selects contingency-style printing.
                            Imprimir(
                                paramSrvCompoTS,
                                0,
                                resenvio.Model.ChaveAcesso,
                                situacao == SituacoesNFCe.Cancelada,
                                TipoBuildEnum.BuildQualeVikCliente);
                        }

                        var nfXml = new NFXml
                        {
                            CodigoEstacao = this.codigoEstacao,
                            ModeloDocumentoFiscal = CALVONO.Common.Helper.ToInt16(CALVONO.Common.Fiscal.ModelosDocFiscal.NFCe),
                            SituacaoNF = CALVONO.Common.Helper.ToInt16(situacao),
                            CodigoPedido = CALVONO.Common.Helper.ToInt32(conteudo.CodigoPedido)
                        };

                        // Saves the authorized XML under the station's recipient folder, keyed by
                        // access key, with station, model, situation and order code attached.
                        var param = new ParamSalvarXmlNF
                        {
                            EmiteViaComponente = this.emiteNFViaComponente,
                            ChaveAcesso = resenvio.Model.ChaveAcesso,
                            PastaXml = diretorioxmldestinatario,
                            TipoXml = TiposExtensaoXmlNF.AutorizadaNFCe,
                            NFXml = nfXml
                        };

                        var serviceNF = new NFService(Logger, DbSettings);
                        Logger?.WriteInfo("Salvar Xml NF");
                        var resSalvarXmlNF = serviceNF.SalvarXmlNF(param);
                        // A failure to save the XML is only logged and does not stop the note from
                        // being stored.
                        if (!resSalvarXmlNF.Success)
                        {
                            Logger?.WriteResponse(resSalvarXmlNF);
                        }

                        serviceNF.Dispose();
                        serviceFactory?.Dispose();
                    }
                }

                Logger?.WriteInfo("Armazenar Dados Nota");
                // The note is stored before the situation checks below, so denied or unresolved
                // notes still get a row.
                resultado = ArmazenarDadosNota(null, conteudo, resenvio.Model, situacao);
                if (resultado.Success)
                {
                    if (resultado.Model != null)
                    {
                        // A denied note ends the flow with an error. The component path includes
                        // the status code and message, while the NeverStop path uses a generic
                        // text.
                        if (resultado.Model.Situacao == SituacoesNFCe.Denegada)
                        {
                            if (!emiteNFViaComponente)
                            {
                                throw new ResponseException("Nota fiscal Rejeitada. Por favor, verifique o motivo, realize a correção e tente novamente.");
                            }
                            else
                            {
                                throw new ResponseException($"Nota fiscal Rejeitada: {resenvio.Model.CodigoStatus} - {resenvio.Model.MensagemStatus}. Por favor, verifique o motivo, realize a correção e tente novamente.");
                            }
                        }


                        // For this situation value the flow stops with an error. A license-server
                        // connection message gets its own resource text; any other message tells
                        // the user to wait 180 seconds and retry.
                        if ((int)resultado.Model.Situacao == 8888)
                        {
                            // The match is case-insensitive because the status message is
                            // lowercased before the search.
                            if (resenvio.Model.MensagemStatus.ToLower().Contains("conexão com servidor de licença"))
                            {
                                throw new ResponseException(string.Format("{0}\r\n\r\nErro: {1} - {2}.", FiscalServiceRes.MensagemTratadaServidorLicenca, resenvio.Model.CodigoStatus, resenvio.Model.MensagemStatus));
                            }
                            else
                            {
                                throw new ResponseException($"Erro ao relizar a emissão da nota fiscal. Não foi possível obter o retorno da Sefaz. \n\n Erro: {resenvio.Model.CodigoStatus} - {resenvio.Model.MensagemStatus}. \n\n Por favor, aguarde 180 segundos e tente novamente.");
                            }
                        }
                    }

                    Logger?.WriteInfo("Solicitação->Atualizar Envio");
                    // Closes the request with the status code, the original return text and the
                    // code of the stored note.
                    rgeneric = srvSolicitacao.AtualizarEnvio(codsolic.Value, resenvio.Model.CodigoStatus, resenvio.Model.MensagemOriginal, resultado.Model.Codigo);
                    if (!rgeneric.Success)
                    {
                        throw new ResponseException(rgeneric);
                    }

                    // Marking the request as finalized prevents the request update after the
                    // catches from overwriting this result.
                    finalizousolicitacao = true;
                }


                // The placeholder is replaced by the order check's message or error message when a
                // response is returned.
                nresp = "indefinido";

                // The order availability result is only logged and does not affect the returned
                // result.
                rgeneric = srvPedido.VerificarDisponibilidadeEmissao(conteudo.CodigoPedido.Value); // Pode ser uma devolução
                if (rgeneric != null)
                {
                    nresp = rgeneric.Success ? rgeneric.Message : rgeneric.ErrorMessage;
                }

                Logger?.WriteInfo("Status pedido: " + nresp);

                // Cleared so a normal finish leaves no failure message behind.
                nresp = null;
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                nresp = ex.Message;
                resultado = ex.Response.ToSingleResponse<NotaSalvaViewModel>();
            }
            catch (NullReferenceException ex)
            {
                Logger?.WriteException(ex);
                nresp = $"Erro de referência nula (NFInfo:  {codNFInfo})";
                resultado = new SingleResponse<NotaSalvaViewModel>(ex, nresp);
            }
            catch (InvalidProgramException ex)
            {
                Logger?.WriteException(ex);
                nresp = $"Erro de CLR (NFInfo:  {codNFInfo})";
                resultado = new SingleResponse<NotaSalvaViewModel>(ex, nresp);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                nresp = $"Não foi possível emitir a nota (NFInfo:  {codNFInfo})";
                resultado = new SingleResponse<NotaSalvaViewModel>(ex, nresp);
            }

            // Runs when the request was registered but not closed, whether an exception was thrown
            // or storing the note failed.
            if (!finalizousolicitacao && codsolic != null)
            {
                try
                {
                    // On the NeverStop path the raw send return replaces the exception text, so
                    // the request keeps what the service actually answered.
                    if (!string.IsNullOrEmpty(respostaenvio?.Model) && !emiteNFViaComponente)
                    {
                        nresp = respostaenvio.Model;
                    }

                    var par = new SolicitacaoParam
                    {
                        Mensagem = nresp
                    };

                    rgeneric = srvSolicitacao.Atualizar(codsolic.Value, par);
                    if (!rgeneric.Success)
                        Logger?.WriteInfo(rgeneric.ErrorMessage);
                }
                catch (Exception ex)
                {
                    // A failure here is only logged, so the note's result is still returned.
                    nresp = $"Erro ao atualizar solicitação {codsolic.Value} ";
                    Logger?.WriteError(ex, nresp);
                }
            }

            if (!resultado.Success)
            {
                Logger?.WriteResponse(resultado);
            }

            return resultado;
        }

        /// <summary>
        /// Responsável por enviar a solicitação de impressão do DANFE-NFC-E 
        /// </summary>
        /// <param name="paramSrvCompoTS">Parâmetros de configuração do componente</param>
        /// <param name="codigoNota">Código da nota no banco de dados</param>
        /// <param name="chaveAcesso">Chave de acesso da NFC-e</param>
        /// <param name="contingencia">Define uso de impressão de contingência?</param>
        /// <returns>Resultado da solicitação de impressão</returns>
        public async Task<ResultadoOperacao> Imprimir(
            ParametroServicoComponenteNFCe paramSrvCompoTS,
            long codigoNota,
            string chaveAcesso = "",
            bool contingencia = false,
            TipoBuildEnum tipo = TipoBuildEnum.BuildQualeVikCliente)
        {
            ResultadoOperacao resposta = null;
            NFCE notaFiscal = null;

            MelvoLix.NFCe.ConsultaChaveModel chaveModel = new ConsultaChaveModel
            {
                Cnpj = this.config.CNPJ,
                ChaveAcesso = chaveAcesso
            };

            // Only an empty key triggers the lookup; when a key is passed, notaFiscal stays null
            // and the XML path adjustment below is skipped.
            if (chaveAcesso == "")
            {
                notaFiscal = this.Pesquisar(r => r.CODIGO == codigoNota).FirstOrDefault();

                if (notaFiscal != null)
                {
                    chaveModel.ChaveAcesso = notaFiscal.CHAVEACESSO;
                }
                else
                {
                    resposta = new ResultadoOperacao(false);
                    resposta.Mensagem = "Não foi possível realizar a Solicitação de Impressão.";
                    resposta.InfoDados = "Info: Erro ao retornar os dados da nota!";

                    return resposta;
                }
            }

            if (!emiteNFViaComponente)
            {
                resposta = await srvNeverStop.SolicitarImpressao(chaveModel);
            }
            else
            {
                ComponenteNFCe componenteNFCe = new ComponenteNFCe(paramSrvCompoTS, Logger);
                var parametrosComponente = this.parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                // The stored XML path is converted only for a note loaded from the database that
                // has a path.
                if (notaFiscal != null && !string.IsNullOrEmpty(notaFiscal.CAMINHOXML))
                {
                    // ERP builds read the XML through the network path; other builds use the local
                    // path.
                    var tipoCaminho = tipo == TipoBuildEnum.Erp ? TiposCaminhoServidor.Rede : TiposCaminhoServidor.Local;
                    var srvNF = new NFService(Logger, DbSettings);
                    var resCaminhoXml = srvNF.ConverterCaminhoXml(notaFiscal.CAMINHOXML, tipoCaminho, TiposOperacaoXml.Consulta);

                    if (resCaminhoXml.Success)
                    {
                        // Overrides the configured XML folder for this print only, so the
                        // component finds the note's XML.
                        parametrosComponente["DiretorioXmlDestinatarioNFCe"] = resCaminhoXml.Model;
                    }
                    else
                    {
                        resposta = new ResultadoOperacao(false);
                        resposta.Mensagem = "Não foi possível realizar a Solicitação de Impressão.";
                        resposta.InfoDados = "Info: " + resCaminhoXml.ErrorMessage;

                        return resposta;
                    }
                }

                var resInicializacao = componenteNFCe.Inicializar(parametrosComponente);
                // A null initialization result is handled like a failure; the null-conditional
                // keeps the message from throwing.
                if (resInicializacao == null || resInicializacao.Success == false)
                {
                    resposta = new ResultadoOperacao(false);
                    resposta.Mensagem = "Não foi possível realizar a Solicitação de Impressão.";
                    resposta.InfoDados = "Info: " + resInicializacao?.Message;

                    return resposta;
                }

                var srvFactory = new ServiceFactory(Logger, DbSettings);
                // The receipt printer comes from the station's NF configuration, read separately
                // from the component parameters.
                var NfConfigInfo = srvFactory.CriarNFConfigService().SelecionarConfigEstacao(codigoEstacao);
                var impressora = NfConfigInfo.Model.ImpressoraCupom;

                resposta = componenteNFCe.ImprimirNFCe("", chaveModel.ChaveAcesso, impressora, contingencia);
            }

            return resposta;
        }
    }
}
