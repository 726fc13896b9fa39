/*
 * Reconciles pending send requests with the state of their notes, on either a local service or an
 * online one. Each path first queries the note by the request's CodNF and Serie and records the
 * returned raw message in the request history through srvSolicitacao. It then maps each returned
 * item's status strings to a SituacoesNFCe value and passes the item to TratarNota with the
 * "Resolver" tag. The local path also asks the local service to release pending notes and reads
 * each one again by its key before passing it on. Messages from every step are collected in a
 * ResultadoProcessamentoNota, which is returned inside a SingleResponse.
 */
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFCe;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        /// <summary>
        /// Converte a situação retornada pelo serviço na situação da nota
        /// </summary>
        /// <param name="situacao"></param>
        /// <param name="situacaoEdoc"></param>
        /// <param name="modoEntrada"></param>
        /// <returns></returns>
        private SituacoesNFCe VerificarSituacao(string situacao, string situacaoEdoc, string modoEntrada)
        {
            // Starts as Indefinida and stays so when no rule matches. This covers an empty
            // situation or a text such as lowercase "autorizada", because the comparisons are
            // exact.
            SituacoesNFCe sitNota = SituacoesNFCe.Indefinida;
            // For NFCe both situacao and situacaoEdoc are weighed, and the order of the branches
            // sets precedence.
            if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
            {
                // This rule applies only when situacaoEdoc is empty and the entry mode is not
                // offline contingency. With situacao AUTORIZADA, mode ContingenciaOffLine and an
                // empty situacaoEdoc it fails, and the fourth rule yields ContingenciaOffline.
                if (situacaoEdoc.IsNullOrEmpty() && situacao == "AUTORIZADA" && modoEntrada != ModosEntradaNeverStop.ContingenciaOffLine)
                {
                    sitNota = SituacoesNFCe.Autorizada;
                }
                else
                if (situacaoEdoc == "AUTORIZADA")
                {
                    // An explicit AUTORIZADA or CANCELADA in situacaoEdoc wins over any situacao,
                    // so situacao AUTORIZADA with situacaoEdoc CANCELADA gives Cancelada.
                    sitNota = SituacoesNFCe.Autorizada;
                }
                else
                if (situacaoEdoc == "CANCELADA")
                {
                    sitNota = SituacoesNFCe.Cancelada;
                }
                else
                if (modoEntrada == ModosEntradaNeverStop.ContingenciaOffLine &&
                    situacao == "AUTORIZADA")
                {
                    sitNota = SituacoesNFCe.ContingenciaOffline;
                }
                else
                if (situacao == "REJEITADA" || situacaoEdoc == "REJEITADA")
                {
                    sitNota = SituacoesNFCe.Rejeitada;
                }
                else
                if (situacao == "INUTILIZADA" || situacaoEdoc == "INUTILIZADA" || situacao == "DENEGADA" || situacaoEdoc == "DENEGADA")
                {
                    // Denied notes (DENEGADA) are mapped to Inutilizada as well, in both model
                    // branches.
                    sitNota = SituacoesNFCe.Inutilizada;
                }
            }
            else
            {                
                // For other models only situacao is read, and REGISTRADA is the value that means
                // offline contingency; situacaoEdoc and modoEntrada are ignored.
                if (situacao == "AUTORIZADA")
                {
                    sitNota = SituacoesNFCe.Autorizada;
                }
                else
                if (situacao == "REGISTRADA")
                {
                    sitNota = SituacoesNFCe.ContingenciaOffline;
                }
                else
                if (situacao == "CANCELADA")
                {
                    sitNota = SituacoesNFCe.Cancelada;
                }
                else
                if (situacao == "REJEITADA")
                {
                    sitNota = SituacoesNFCe.Rejeitada;
                }
                else
                if (situacao == "INUTILIZADA" || situacao == "DENEGADA")
                {
                    sitNota = SituacoesNFCe.Inutilizada;
                }
            }
            return sitNota;
        }

        private SituacoesNFCe VerificarSituacaoNeverStop(DadosNFViewModel dadosNF)
        {
            // Nulls become empty strings, so the IsNullOrEmpty check and the comparisons above
            // always get a value; a null SituacaoEdoc therefore counts as empty.
            return VerificarSituacao(dadosNF.Situacao ?? "", dadosNF.SituacaoEdoc ?? "", dadosNF.ModoEntrada ?? "");
        }

        /// <summary>
        /// Consulta a solicitação no serviço local, filtrando conforme o modelo do documento fiscal,
        /// e adiciona a mensagem retornada ao histórico da solicitação
        /// </summary>
        /// <param name="paramServico"></param>
        /// <param name="solic"></param>
        /// <returns></returns>
        private async Task<SingleResponse<RetornoConsultaNF>> ConsultarSolicitacaoOfflineAsync(ParametroServicoNeverStop paramServico, SolicitacaoEnvioViewModel solic)
        {
            SingleResponse<RetornoConsultaNF> response = null;
            var consultaParametros = RetornarDadosConsultaOffline();

            try
            {
                // NFCe notes are found by CodNF and Serie under the keys cnf and serie; other
                // models are found only by idIntegracao, which carries the CodNF value.
                if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
                {
                    //NFCe
                    consultaParametros.Filtro.Add(new KeyValuePair<string, string>("cnf", solic.CodNF.ToString()));
                    consultaParametros.Filtro.Add(new KeyValuePair<string, string>("serie", solic.Serie.ToString()));
                }
                else
                {
                    //NFSe
                    consultaParametros.Filtro.Add(new KeyValuePair<string, string>("idIntegracao", solic.CodNF.ToString()));
                }

                response = await ConsultarNotaLocalAsync(paramServico, consultaParametros);
            }
            catch (Exception e)
            {
                Logger?.WriteError(e);
                // An exception becomes a failed response with no Model, so the history step below
                // is skipped in that case.
                response = new SingleResponse<RetornoConsultaNF>(false, $"Erro ao consultar solicitação offline: {e.GetInnerMostExceptionMessage()}");
            }

            // History is written only when the service returned a raw message. A failure there is
            // only logged and never changes the query response.
            if (response.Model?.MensagemOriginal != null)
            {
                try
                {
                    var adc = srvSolicitacao.AdicionarHistorico(solic.Codigo, response.Model.MensagemOriginal);

                    if (!adc.Success)
                        Logger?.WriteResponse(adc);
                }
                catch (Exception e)
                {
                    Logger?.WriteError(e);
                }
            }
            return response;
        }

        /// <summary>
        /// Consulta a solicitação no serviço online e adiciona a mensagem retornada ao histórico da solicitação
        /// </summary>
        /// <param name="paramServico"></param>
        /// <param name="solic"></param>
        /// <returns></returns>
        private async Task<SingleResponse<RetornoConsultaNF>> ConsultarSolicitacaoOnlineAsync(ParametroServicoGalroNix paramServico, SolicitacaoEnvioViewModel solic)
        {
            SingleResponse<RetornoConsultaNF> response = null;
            var consultaParametros = new ConsultaParametroNFCe();

            // Unlike the offline query, the fields to return are chosen per document model, and
            // the NFCe filter key is codnf here rather than cnf.
            consultaParametros.Campos.AddRange(CamposNF.SelecionarCamposConsulta(modeloDocumentoFiscal));

            if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
            {
                consultaParametros.Filtros.Add(new KeyValuePair<string, string>("codnf", solic.CodNF.ToString()));
                consultaParametros.Filtros.Add(new KeyValuePair<string, string>("serie", solic.Serie.ToString()));
            }
            else
            {
                consultaParametros.Filtros.Add(new KeyValuePair<string, string>("idIntegracao", solic.CodNF.ToString()));
                // For other models the Serie value is sent as numerocaixa, alongside idIntegracao.
                consultaParametros.Filtros.Add(new KeyValuePair<string, string>("numerocaixa", solic.Serie.ToString()));
            }

            //Envia a consulta.
            try
            {
                response = await ConsultarNotaOnlineAsync(paramServico, consultaParametros);
                Logger?.WriteResponse(response);
            }
            catch (Exception e)
            {
                response = new SingleResponse<RetornoConsultaNF>(false, $"Erro ao consultar solicitação online: {e.GetInnerMostExceptionMessage()}");
                Logger?.WriteError(e);
            }

            // Only Model is checked here, so MensagemOriginal is passed to AdicionarHistorico as
            // it is; history errors are logged without affecting the result.
            if (response.Model != null)
            {
                try
                {
                    var adc = srvSolicitacao.AdicionarHistorico(solic.Codigo, response.Model.MensagemOriginal);

                    if (!adc.Success)
                        Logger?.WriteResponse(adc);
                }
                catch (Exception e)
                {
                    Logger?.WriteError(e);
                }
            }
            return response;
        }

        /// <summary>
        /// Solicita ao serviço local a liberação da pendência da nota informada.
        /// </summary>
        /// <param name="paramServico"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private async Task<SingleResponse<string>> ResolverSolicitacaoNotaAsync(ParametroServicoNeverStop paramServico, ResolucaoParam param)
        {
            SingleResponse<string> response = null;
            // This is built outside the try, so an exception while choosing the local environment
            // is not caught here and reaches the caller.
            var ambienteServicoLocal = MelvoLix.NFCe.FactoryNFCe.SelecionarAmbienteLocal(paramServico, modeloDocumentoFiscal);
            try
            {
                // liberarpendencia, sent with an empty value, goes together with cnf and serie to
                // name the note whose pending state should be released.
                var paramsResolucao = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("liberarpendencia",""),
                    new KeyValuePair<string, string>("cnf",param.CodNF.ToString()),
                    new KeyValuePair<string, string>("serie",param.Serie.ToString())
                };

                response = await new ServicoTSNFCe(Logger).EnviarAsync(ambienteServicoLocal, paramsResolucao);

                // A failed reply is rethrown so that the ResponseException catch rebuilds it as a
                // plain failure that carries only the message.
                if (!response.Success)
                    throw new ResponseException(response);
            }
            catch (ResponseException e)
            {
                Logger?.WriteError(exception: e, logContext: "Response");
                response = new SingleResponse<string>(false, e.Message);
            }
            catch (Exception e)
            {
                Logger?.WriteError(exception: e);
                response = new SingleResponse<string>(false, $"Não foi possível resolver: {e.GetInnerMostExceptionMessage()}");
            }
            return response;
        }

        private async Task<SingleResponse<ResultadoProcessamentoNota>> ProcessarSolicitacaoEnvioLocalAsync(ParametroServicoNeverStop paramServico, SolicitacaoEnvioViewModel solic)
        {
            SingleResponse<ResultadoProcessamentoNota> response = null;
            ResultadoProcessamentoNota model = new();
            DadosNFViewModel dadosNFLocal = null;

            #region CONSULTAR SOLICITAÇÃO                        
            var responseConsultarSolicitacao = await ConsultarSolicitacaoOfflineAsync(paramServico, solic);

            // On a failed query, NenhumItemEncontrado is carried over when a Model exists, which
            // lets callers tell "no note found" apart from other failures.
            if (!responseConsultarSolicitacao.Success)
            {
                if (responseConsultarSolicitacao.Model != null)
                {
                    model.NenhumItemEncontrado = responseConsultarSolicitacao.Model.NenhumItemEncontrado;
                }
                response = responseConsultarSolicitacao.ToSingleResponse<ResultadoProcessamentoNota>();
                response.Model = model;
                return response;
            }
            #endregion

            foreach (var dadosnf in responseConsultarSolicitacao.Model.Itens)
            {
                #region RESOLVER NOTA
                // Release is requested only for NFCe items whose status is still in progress or
                // errored. A failed release adds its error to the messages, but the item is still
                // read again below.
                if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe && 
                    dadosnf.Situacao != null && dadosnf.Situacao.In("PENDENTE", "EXCEPTION", "RECEBIDA", "ENVIADA", "REGISTRADA"))
                {
                    ResolucaoParam resParam = new()
                    {
                        CodNF = dadosnf.CodNF.GetValueOrDefault(),
                        Serie = dadosnf.Serie.GetValueOrDefault()
                    };

                    var resolveSolicitacaoResponse = await ResolverSolicitacaoNotaAsync(paramServico, resParam);

                    if (!resolveSolicitacaoResponse.Success)
                    {
                        model.Mensagens.Add(resolveSolicitacaoResponse.ErrorMessage);
                    }
                }
                #endregion

                IExecutionResponse tratarNotaResponse = null;

                #region AGUARDAR NOTA AUTORIZAR INTERNAMENTE
                // Each item waits a fixed two seconds on the blocked thread, even when no release
                // was requested, so three items take at least six seconds.
                NumeroSerieNFViewModel modelo;

                //Da um tempo para o servidor processar e depois valida a nota
                Thread.Sleep(TimeSpan.FromSeconds(2));

                modelo = new NumeroSerieNFViewModel()
                {
                    Chave = dadosnf.Chave
                };

                // The note is read again by its key so that its status reflects any change made by
                // the release; if this read fails, the item is skipped without a message.
                var response1 = await ConsultarNotaLocalPorNumeroSerieAsync(paramServico, modelo);

                if (response1.Success)
                {
                    dadosNFLocal = response1.Model;

                    // The status passed to TratarNota comes from this second read, not from the
                    // item returned by the first query.
                    var sitNotaNeverStop = VerificarSituacaoNeverStop(dadosNFLocal);

                    //Trata o resultado
                    tratarNotaResponse = TratarNota(solic, model, dadosNFLocal, sitNotaNeverStop, "Resolver");

                    if (tratarNotaResponse != null)
                    {
                        // Message is used when present; otherwise ErrorMessage is used.
                        model.Mensagens.Add(tratarNotaResponse.Message ?? tratarNotaResponse.ErrorMessage);
                    }
                }
                #endregion
            }

            // This is built after all items, so failures of single items are reported only through
            // Model.Mensagens.
            response = new SingleResponse<ResultadoProcessamentoNota>()
            {
                Model = model
            };

            Logger?.WriteResponse(response);
            return response;
        }

        private async Task<SingleResponse<ResultadoProcessamentoNota>> ProcessarSolicitacaoEnvioOnlineAsync(ParametroServicoGalroNix paramServico, SolicitacaoEnvioViewModel solic)
        {
            ResultadoProcessamentoNota model = new();

            #region CONSULTAR SOLICITAÇÃO
            var responseConsultarSolicitacao =
                  await ConsultarSolicitacaoOnlineAsync(paramServico, solic);

            // Failure handling matches the local path and carries NenhumItemEncontrado into the
            // returned model.
            if (responseConsultarSolicitacao == null || !responseConsultarSolicitacao.Success)
            {
                if (responseConsultarSolicitacao.Model != null)
                {
                    model.NenhumItemEncontrado = responseConsultarSolicitacao.Model.NenhumItemEncontrado;
                }
                var response = responseConsultarSolicitacao.ToSingleResponse<ResultadoProcessamentoNota>();
                response.Model = model;
                return response;
            }

            // A successful query without items returns an empty model instead of a failure.
            if (responseConsultarSolicitacao.Model?.Itens == null)
            {
                var response = new SingleResponse<ResultadoProcessamentoNota>()
                {
                    Model = model
                };

                Logger?.WriteResponse(response);
               return response;
            }
            #endregion

            foreach (var dadosnf in responseConsultarSolicitacao.Model.Itens)
            {
                IExecutionResponse tratarNotaResponse = null;

                // The online path has no release or second read: each item's status from the query
                // itself is mapped and treated directly.
                var sitNota = VerificarSituacaoNeverStop(dadosnf);

                tratarNotaResponse = TratarNota(solic, model, dadosnf, sitNota, "Resolver");
                // Creates the list if needed before adding. The added entry can be null when
                // TratarNota returns null or both texts are null.
                model.Mensagens ??= [];
                model.Mensagens.Add(tratarNotaResponse?.Message ?? tratarNotaResponse?.ErrorMessage);
            }
            var response1 = new SingleResponse<ResultadoProcessamentoNota>
            {
                Model = model
            };

            Logger?.WriteResponse(response1);
            return response1;
        }
    }
}
