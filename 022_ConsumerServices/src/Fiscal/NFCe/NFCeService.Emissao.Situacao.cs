/*
 * Refreshes the SEFAZ status of a consumer fiscal note and authorizes a note in contingency. The
 * flag emiteNFViaComponente picks the path. In AtualizarSituacaoNotaAsync the NeverStop service
 * only queries the status by access key. The fiscal component path first checks the key, then
 * queries it, and for an authorized note queues an XML download action, rebuilds and stores the
 * distribution XML and records the reply on the queued action. AutorizarEmContingencia works only
 * through the component: it resolves the key, authorizes, reads the status from the component's
 * XML and saves it through AtualizarDadosNota, which also refreshes the order's emission status.
 * Failures inside the try blocks come back as unsuccessful responses rather than thrown
 * exceptions.
 */
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Common;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Services.Pedido;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Text.Json;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using CYSAREX.Componente.Fiscal.NFe;
using MelvoLix;
using MelvoLix.NFCe;
using MelvoLix.NFe;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        /// <summary>
        /// Atualiza a situação de uma nota fiscal com base na consulta da chave de acesso na SEFAZ, utilizando o NeverStop ou o componente fiscal.
        /// </summary>
        /// <param name="codigoNota">Código da NF</param>
        /// <returns>Resposta da execução</returns>
        public async Task<ExecutionResponse> AtualizarSituacaoNotaAsync(ParametroServicoComponenteNFCe paramSrvCompoTS, ParametroServicoGalroNix paramServico, long codigoNota)
        {
            // Declared outside the try so both catch blocks can put it in front of their error
            // text; while it is empty no prefix is added.
            string retornoSefaz = "";
            // Stays null unless rebuilding or saving the distribution XML fails; a non-null value
            // only adds a warning to the final message and does not make the call fail.
            string avisoXmlDestinatario = null;

            // A failed lookup returns before the try, so that response skips the logging at the
            // end of the method.
            var respostaselecao = this.SelecionarNFCe(codigoNota);
            if (!respostaselecao.Success)
                return respostaselecao.ToExecutionResponse();

            ExecutionResponse respAtualizacao;
            try
            {
                SingleResponse<string> resposta = null;
                // The NeverStop path sends a single query filtered by the key and asking only for
                // the "situacao" field; it does no key check and no distribution XML work.
                if (!emiteNFViaComponente)
                {
                    if (paramServico == null)
                    {
                        // Thrown inside the try, so the general catch turns it into a failed
                        // response.
                        throw new Exception("Parâmetros do serviço NeverStop não estão configurados ou não foram carregados. Verifique a configuração e tente novamente.");
                    }

                    // Taken from configuration and may be empty; if so, no prefix is added to
                    // error messages on this path.
                    retornoSefaz = paramServico.RetornoSefaz;
                    ConsultaNotaParam paramConsultar = new ConsultaNotaParam { Cnpj = paramServico.Cnpj };
                    paramConsultar.Campos = "situacao";
                    paramConsultar.Filtros.Add(new KeyValuePair<string, string>("chave", respostaselecao.Model.CHAVEACESSO));
                    resposta = await srvNeverStop.ConsultarAsync(paramConsultar);
                    // An early return inside the try also skips the final logging.
                    if (!resposta.Success) return resposta.ToExecutionResponse();
                }
                else
                {
                    if (paramSrvCompoTS == null)
                    {
                        throw new Exception("O Componente Fiscal NFCe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");
                    }

                    retornoSefaz = paramSrvCompoTS.RetornoSefaz;
                    // The component must be initialized with this station's configuration before
                    // any call on it; ThrowWhenFalse makes a failed start land in the general
                    // catch.
                    var componenteNFCe = new ComponenteNFCe(paramSrvCompoTS, this.Logger);

                    var dict = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                    componenteNFCe.Inicializar(dict).ThrowWhenFalse();

                    // Garante que a chave de acesso da nota seja válida antes de consultar a NF-e.
                    // Correção para notas antigas que foram salvas com a chave de acesso incompleta,
                    // tentativa de recuperar a chave real do XML de envio.
                    if (string.IsNullOrEmpty(respostaselecao.Model.CHAVEACESSO) ||
                        respostaselecao.Model.CHAVEACESSO.Trim().Length != 44)
                    {
                        // Logs length 0 when the key is null.
                        Logger?.WriteInfo($"Chave de acesso inválida (tamanho {respostaselecao.Model.CHAVEACESSO?.Trim().Length ?? 0}) para a nota {codigoNota}. Tentando recuperar a chave real.");
                        var chaveRecuperada = componenteNFCe.RecuperarChaveAcesso(
                            this.config.CNPJ,
                            respostaselecao.Model.SERIE,
                            respostaselecao.Model.NUMERO);

                        // A recovered key is used only if it has exactly 44 characters; it is
                        // saved right away, so it stays stored even if the query below fails.
                        if (!string.IsNullOrEmpty(chaveRecuperada) && chaveRecuperada.Length == 44)
                        {
                            Logger?.WriteInfo($"Chave de acesso recuperada para a nota {codigoNota}: {chaveRecuperada}. Atualizando o registro.");
                            respostaselecao.Model.CHAVEACESSO = chaveRecuperada;
                            this.Db.Entry(respostaselecao.Model).State = EntityState.Modified;
                            this.Db.SaveChanges();
                        }
                        else
                        {
                            // Without a usable key the method stops here and does not query SEFAZ.
                            return new ExecutionResponse(false,
                                "Não foi possível atualizar o status: a chave de acesso da nota está incompleta e não foi localizada nos arquivos de envio. Verifique se a nota chegou a ser transmitida à SEFAZ.");
                        }
                    }

                    // On success the model holds the SEFAZ reply as XML text, which is parsed
                    // below and later passed on to AtualizarSituacao.
                    resposta = componenteNFCe.ConsultarNFCe(respostaselecao.Model.CHAVEACESSO);
                    if (resposta == null || !resposta.Success) return resposta.ToExecutionResponse();

                    // Transforma o retorno em um objeto para facilitar a manipulação e obter a situação e motivo do retorno
                    var situacao = new Dictionary<string, string>();
                    // Every descendant element is flattened into one map keyed by local name, so a
                    // repeated name keeps the value of the first element in document order. A reply
                    // without cStat or xMotivo throws KeyNotFoundException, which the general
                    // catch reports.
                    foreach (var item in XDocument.Parse(resposta.Model).Descendants())
                    {
                        if (!situacao.ContainsKey(item.Name.LocalName))
                            situacao[item.Name.LocalName] = item.Value;
                    }

                    // Verifica a situação da nota fiscal conforme o retorno
                    var sitNF = CupomFiscalHelper.VerificarSituacao(CupomFiscalHelper.RetornarSituacaoNF(situacao["cStat"], situacao["xMotivo"]));
                    // A configured RetornoSefaz takes precedence; otherwise the text is built from
                    // the reply, so cStat "123" with xMotivo "abc" gives "Retorno Sefaz: 123 -
                    // abc".
                    if (string.IsNullOrEmpty(retornoSefaz))
                        retornoSefaz = "Retorno Sefaz: " + situacao["cStat"] + " - " + situacao["xMotivo"];

                    // Only an authorized note goes through the distribution steps; any other
                    // situation goes straight to the status update below.
                    if (sitNF == SituacoesNFCe.Autorizada)
                    {
                        // Insere o evento/ação na tabela para que posteriormente possa ser enviado o XML de distribuição
                        var resp = srvSolicitacao.AdicionarNFCe(codigoNota, AcoesNF.FazerDownloadXML);

                        // Runs whether or not the action was queued; the queued action's result is
                        // checked only after the XML work.
                        var retornoRecons = componenteNFCe.GerarXMLEnvioDestinatario(respostaselecao.Model.CHAVEACESSO, resposta.Model);
                        if (retornoRecons == null || !retornoRecons.Success)
                        {
                            // On failure a pending distribution entry is recorded with the reply's
                            // cStat as a short, and both responses are logged; the status update
                            // still goes ahead.
                            avisoXmlDestinatario = retornoRecons?.ErrorMessage ?? "Não foi possível recriar o XML de distribuição da nota.";
                            Logger?.WriteResponse(retornoRecons);
                            Logger?.WriteResponse(RegistrarPendenciaXmlDistribuicao(
                                respostaselecao.Model, situacao["cStat"].ToInt16(), avisoXmlDestinatario));
                        }
                        else
                        {
                            // Salva o XML de distribuição na pasta de XML do destinatário configurada para a estação
                            string pastaXml = new ServiceFactory(this.Logger, this.DbSettings).CriarNFConfigService().SelecionarConfigEstacao(codigoEstacao).Model.DiretorioXmlDestinatarioNFCe?.ToString();

                            // Record describing the stored XML: this station, the NFC-e model, the
                            // situation found and the note's order.
                            NFXml nfXml = new NFXml
                            {
                                CodigoEstacao = codigoEstacao,
                                ModeloDocumentoFiscal = ModelosDocFiscal.NFCe.ToInt16(),
                                SituacaoNF = sitNF.ToInt16(),
                                CodigoPedido = respostaselecao.Model.PEDIDO
                            };

                            // The folder comes from the station configuration read just above and
                            // may be null when none is set.
                            var paramSalvarXml = new ParamSalvarXmlNF
                            {
                                EmiteViaComponente = emiteNFViaComponente,
                                ChaveAcesso = respostaselecao.Model.CHAVEACESSO,
                                PastaXml = pastaXml,
                                TipoXml = TiposExtensaoXmlNF.AutorizadaNFCe,
                                NFXml = nfXml
                            };

                            // A new NFService is created for this single save.
                            NFService srvNotaFiscal = new NFService(this.Logger, this.DbSettings);
                            var respSalvaXml = srvNotaFiscal.SalvarXmlNF(paramSalvarXml);
                            if (respSalvaXml == null || !respSalvaXml.Success)
                            {
                                // Handled like a failed rebuild: logged, a pending entry is
                                // recorded, and the text becomes the warning.
                                avisoXmlDestinatario = respSalvaXml?.ErrorMessage ?? "Não foi possível armazenar o XML de distribuição da nota.";
                                Logger?.WriteResponse(respSalvaXml);
                                Logger?.WriteResponse(RegistrarPendenciaXmlDistribuicao(
                                    respostaselecao.Model, situacao["cStat"].ToInt16(), avisoXmlDestinatario));
                            }
                        }

                        // Atualiza o evento na tabela
                        if (resp.Success)
                        {
                            // Records cStat and xMotivo against the queued action identified by
                            // resp.Model; a failure here is only logged.
                            RetornoResolucaoNFe retorno = new RetornoResolucaoNFe
                            {
                                Chave = respostaselecao.Model.CHAVEACESSO,
                                CodigoStatus = situacao["cStat"].ToInt16(),
                                Mensagem = situacao["xMotivo"]
                            };

                            var respAtual = srvSolicitacao.AtualizarRetorno(resp.Model, retorno);
                            if (!respAtual.Success)
                                Logger?.WriteResponse(respAtual);
                        }
                        else
                            Logger?.WriteResponse(resp);
                    }
                }
                // Atualiza a situação da nota no PDV
                respAtualizacao = this.AtualizarSituacao(respostaselecao.Model, resposta.Model, retornoSefaz);
                // Merges the distribution warning into the message returned by AtualizarSituacao,
                // keeping that response's success state.
                if (!string.IsNullOrEmpty(avisoXmlDestinatario))
                    respAtualizacao.Message = MensagemPendenciaXml.Montar(respAtualizacao.Message, avisoXmlDestinatario);
            }
            catch (WebException wex)
            {
                // Network errors get their own wording; both catch blocks add retornoSefaz
                // followed by ". \n" when it has text.
                respAtualizacao = new ExecutionResponse(false, (!string.IsNullOrEmpty(retornoSefaz) ? retornoSefaz + ". \n" : "") + "Erro ao realizar requisição para a Sefaz: " + wex.GetInnerMostExceptionMessage());
            }
            catch (Exception ex)
            {
                respAtualizacao = new ExecutionResponse(false, (!string.IsNullOrEmpty(retornoSefaz) ? retornoSefaz + ". \n" : "") + "Erro ao atualizar o status da nota: " + ex.GetInnerMostExceptionMessage());
            }

            // Only paths that reach the end of the method are logged here.
            Logger?.WriteResponse(respAtualizacao);
            return respAtualizacao;
        }

        /// <summary>
        /// Realiza a autorização de uma nota em contingência, alterando o tipo de emissão do XML para contingência e assinando novamente.
        /// </summary>
        /// <param name="codigoNota"></param>
        /// <param name="tipo"></param>
        /// <returns></returns>
        public SingleResponse<string> AutorizarEmContingencia(ParametroServicoComponenteNFCe paramSrvCompoTS, long codigoNota, string chaveAcesso = "", TipoBuildEnum tipo = TipoBuildEnum.TAS)
        {
            // Starts as a default response; the success path fills Model, Message and ErrorMessage
            // from the component.
            SingleResponse<string> resp = new SingleResponse<string>();
            // Stays null when a key is passed in, which also skips the XML folder conversion
            // below.
            NFCE nota = null;
            try
            {
                var consulta = new ConsultaChaveModel();
                consulta.Cnpj = this.config.CNPJ;
                consulta.ChaveAcesso = chaveAcesso;

                // Only the exact empty string triggers the lookup by codigoNota; any other value
                // is used as the key unchanged.
                if (chaveAcesso == "")
                {
                    nota = Pesquisar(r => r.CODIGO == codigoNota).FirstOrDefault();
                    if (nota != null)
                        consulta.ChaveAcesso = nota.CHAVEACESSO;
                    else
                    {
                        resp = new SingleResponse<string>(false, "Não foi possível realizar a autorização da NFCe em contingência. Nota não encontrada!");
                        return resp;
                    }
                }

                // The contingency flow exists only through the component; otherwise a
                // ResponseException produces the failure response.
                if (emiteNFViaComponente)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // Realiza a autorização em contingência na SEFAZ
                    var componenteNFCe = new ComponenteNFCe(paramSrvCompoTS, this.Logger);

                    var dict = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);
                    if (nota != null && !string.IsNullOrEmpty(nota.CAMINHOXML))
                    {
                        // A Full build reads the stored XML path as a remote path, any other build
                        // as a local one, both converted for a query operation.
                        var tiposCaminho = tipo == TipoBuildEnum.Full ? TiposCaminhoServidor.Remoto : TiposCaminhoServidor.Local;
                        NFService srv = new NFService(this.Logger, this.DbSettings);
                        var respCaminho = srv.ConverterCaminhoXml(nota.CAMINHOXML, tiposCaminho, TiposOperacaoXml.Consulta);
                        if (respCaminho.Success)
                        {
                            // Must be set before Inicializar so that the component starts with the
                            // note's own XML folder.
                            dict["DiretorioXmlDestinatarioNFCe"] = respCaminho.Model;
                        }
                        else
                        {
                            resp = new SingleResponse<string>(false, "Não foi possível realizar a autorização da NFCe em contingência. Erro: " + respCaminho.ErrorMessage);
                            return resp;
                        }
                    }
                    componenteNFCe.Inicializar(dict).ThrowWhenFalse();
                    // The component keeps the resulting XML document in xDoc, which is read right
                    // after the call.
                    SingleResponse<string> respAutorizacao = componenteNFCe.AutorizarEmContingencia("", consulta.ChaveAcesso);
                    xmlDoc = componenteNFCe.xDoc;

                    if (respAutorizacao == null || !respAutorizacao.Success)
                    {
                        // ResponseException carries the response, which the first catch converts
                        // back into a SingleResponse<string>.
                        throw new ResponseException(respAutorizacao);
                    }

                    // Model holds the component's XML document, not the model of the authorization
                    // response; it is also the input parsed below.
                    resp.Model = xmlDoc.InnerXml.ToString();
                    resp.Message = respAutorizacao.Message;
                    resp.ErrorMessage = respAutorizacao.ErrorMessage;
                    Logger?.WriteInfo("Retorno autorização contingência: " + resp.Model);

                    // Caso a autorização tenha sido realizada com sucesso, atualiza a nota no PDV
                    var objReturn = new TratamentoRetornoEnvioComponente(this.Logger, resp.Model);
                    // Reads status code, message and protocol out of the returned XML; a failure
                    // or a null model stops the flow.
                    var respRetornoEnvio = objReturn.TratarRetornoEnvioComponente();
                    if (!respRetornoEnvio.Success)
                    {
                        throw new ResponseException(respRetornoEnvio);
                    }

                    if (respRetornoEnvio.Model == null)
                    {
                        throw new ResponseException("Resposta do tratamento de envio em contingência inválida!");
                    }

                    // The situation is derived from the status code and message for the document
                    // model kept in modeloDocumentoFiscal.
                    var situacaoNFCe = CupomFiscalHelper.VerificarAutorizacao(respRetornoEnvio.Model.CodigoStatus, respRetornoEnvio.Model.MensagemStatus, modeloDocumentoFiscal);

                    // Saved before the rejection check, so a rejected situation is stored too.
                    var respAtualizaNota = AtualizarDadosNota(codigoNota, respRetornoEnvio.Model, situacaoNFCe);

                    if (situacaoNFCe == SituacoesNFCe.Rejeitada)
                        throw new ResponseException(string.Format("Nota fiscal em contingência rejeitada: {0} - {1}. Por favor, verifique o motivo, realize a correção e tente novamente.",
                            respRetornoEnvio.Model.CodigoStatus, respRetornoEnvio.Model.MensagemStatus));

                    // An authorized note that could not be saved gets its own message, because
                    // SEFAZ has already accepted it.
                    if (respAtualizaNota.Model == null || !respAtualizaNota.Success)
                    {
                        if (situacaoNFCe == SituacoesNFCe.Autorizada)
                            throw new ResponseException("Nota fiscal autorizada, porém não foi possível atualizar o status da nota.");
                        else
                            throw new ResponseException("Não foi possível atualizar o status da nota.");
                    }
                }
                else
                {
                    throw new ResponseException("Não foi possível realizar a autorização da NFCe em contingência, pois não está usando o componente.");
                }
            }
            catch (ResponseException ex)
            {
                // Only the message is logged; the response returned is the one the exception
                // carries.
                Logger?.WriteError(ex.Message);
                resp = ex.Response.ToSingleResponse<string>();
            }
            catch (WebException wex)
            {
                Logger?.WriteError(wex, "Web");
                // Network errors keep the exception in the response and add their message to the
                // fixed text.
                resp = new SingleResponse<string>(wex, "Não foi possível realizar a autorização da NFCe em contingência.: " + wex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                // Any other error becomes a failed response built from the exception.
                resp = new SingleResponse<string>(ex);
            }
            return resp;
        }

        /// <summary>
        /// Saves the new situation and protocol on the NFCE row, then asks srvPedido to refresh the
        /// order's emission status. A null codigoNota or a missing row throws inside the try and
        /// becomes a failure response.
        /// </summary>
        private SingleResponse<NotaSalvaViewModel> AtualizarDadosNota(long? codigoNota, RetornoEnvioNota retornoEnvio, SituacoesNFCe situacao)
        {
            SingleResponse<NotaSalvaViewModel> resposta;
            try
            {
                var registroNFCe = this.Db.NFCE.Where(r => r.CODIGO == codigoNota.Value).FirstOrDefault();
                registroNFCe.SITUACAONFCE = (short)situacao;
                // A null protocol is stored as an empty string.
                registroNFCe.NUMEROPROTOCOLO = retornoEnvio.NumeroProtocolo ?? "";

                this.Db.Entry(registroNFCe).State = EntityState.Modified;
                this.Db.SaveChanges();

                // Built before the order update, so a failed order update is only logged and
                // leaves this success response unchanged.
                resposta = new SingleResponse<NotaSalvaViewModel>()
                {
                    Model = new NotaSalvaViewModel { Codigo = codigoNota.Value, Situacao = situacao },
                };

                var respStatus = this.srvPedido.AtualizarSituacaoEmissaoNotaPedido(registroNFCe.PEDIDO);
                if (!respStatus.Success)
                    Logger?.WriteResponse(respStatus);
            }
            catch (Exception ex)
            {
                // Both the database save and the order update run inside this try, so either one
                // failing lands here.
                resposta = new SingleResponse<NotaSalvaViewModel>(false, "Erro ao alterar status da nota fiscal em contingência: " + ex.GetInnerMostExceptionMessage());
                Logger?.WriteError(ex, "General");
            }

            return resposta;
        }
    }
}
