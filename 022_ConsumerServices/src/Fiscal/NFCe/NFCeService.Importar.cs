/*
 * Queries, imports and emits consumer fiscal notes through an online service or a locally
 * installed component. The two query methods build a ConsultaParametroNFCe, call
 * ConsultarNotaOnlineAsync and pass the first returned item on to AtualizarSituacao or TratarNota.
 * SolicitarEnvioAsync converts the content to TX2 text and sends it one of two ways, chosen by the
 * emiteNFViaComponente field. ImportarXMLSaaSAsync uploads a raw XML file and records the outcome
 * in the general log. Each method catches exceptions inside its try block and returns them as
 * failed responses, with ResponseException handled before other exceptions.
 */
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFCe;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFCe;
using MelvoLix.NFe;
using static System.Collections.Specialized.BitVector32;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext, INotifyProgress, INotifyProgress<ProgressData>
    {
        /// <summary>
        /// Refreshes one stored note: it is loaded by CodigoNFCe, its access key is the only query
        /// filter, and the first returned item's Situacao goes to AtualizarSituacao.
        /// </summary>
        public async Task<IExecutionResponse> AtualizarSituacaoOnlineAsync(ParametroServicoGalroNix paramServico, AtualizacaoParametroNFCe paramAtualizacao)
        {
            var resultado = new ResultadoProcessamentoNota();

            try
            {
                var nfceResposta = SelecionarNFCe(paramAtualizacao.CodigoNFCe);

                // A failed local lookup is returned as is, before any remote call.
                if (!nfceResposta.Success)
                    return nfceResposta.ToExecutionResponse();

                var nfce = nfceResposta.Model;

                var paramConsulta = new ConsultaParametroNFCe();
                // The requested fields depend on modeloDocumentoFiscal, the same field that picks
                // the filter names in ImportarNotaOnlineAsync.
                paramConsulta.Campos.AddRange(CamposNF.SelecionarCamposConsulta(modeloDocumentoFiscal));
                paramConsulta.Filtros.Add(new KeyValuePair<string, string>("chave", nfce.CHAVEACESSO));

                var resposta = await ConsultarNotaOnlineAsync(paramServico, paramConsulta);
                if (!resposta.Success)
                {
                    // Only the service's original message is logged; the failure reaches the
                    // caller through ToExecutionResponse.
                    Logger?.WriteInfo(
                        $"Retorno: {resposta.Model?.MensagemOriginal}"
                    );  
                    
                    return resposta.ToExecutionResponse();
                }

                var cupomFiscal = resposta.Model.Itens.FirstOrDefault();
                // An empty result becomes an exception, so the generic catch builds the failure
                // response from the innermost message.
                if (cupomFiscal == null)
                    throw new Exception("Nenhuma nota localizada para importação.");

                return AtualizarSituacao(nfce, cupomFiscal.Situacao, "");
            }
            catch (ResponseException e)
            {
                // A ResponseException already carries a response, so it is wrapped directly; other
                // exceptions get a prefixed message instead.
                Logger?.WriteError(e.Message);

                return new ExecutionResponse(e);
            }
            catch (Exception e)
            {
                Logger?.WriteError(e);

                return new ExecutionResponse(e, $"Erro ao atualizar situação: {e.GetInnerMostExceptionMessage()}");
            }
        }

        /// <summary>
        /// Looks up one note online by number and series, then records it locally through
        /// TratarNota.
        /// </summary>
        public async Task<IExecutionResponse> ImportarNotaOnlineAsync(ParametroServicoGalroNix paramServico, ImportacaoParametroNFCe paramImprtacao)
        {
            var resultado = new ResultadoProcessamentoNota();
            string msgErro = null;

            try
            {
                var paramConsulta = new ConsultaParametroNFCe();
                paramConsulta.Campos.AddRange(CamposNF.SelecionarCamposConsulta(modeloDocumentoFiscal));

                // Outside NFCe, the Serie value serves as the cash register number. For example,
                // Numero 123 and Serie 1 give nnf=123 and serie=1 for NFCe, and ncfe=123 and
                // numerocaixa=1 otherwise.
                if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
                {
                    paramConsulta.Filtros.Add(new KeyValuePair<string, string>("nnf", paramImprtacao.Numero.ToString()));
                    paramConsulta.Filtros.Add(new KeyValuePair<string, string>("serie", paramImprtacao.Serie.ToString()));
                }
                else
                {
                    paramConsulta.Filtros.Add(new KeyValuePair<string, string>("ncfe", paramImprtacao.Numero.ToString()));
                    paramConsulta.Filtros.Add(new KeyValuePair<string, string>("numerocaixa", paramImprtacao.Serie.ToString()));
                }

                var resposta = await ConsultarNotaOnlineAsync(paramServico, paramConsulta);
                if (!resposta.Success)
                {
                    Logger?.WriteInfo(
                        $"Retorno: {resposta.Model?.MensagemOriginal}"
                    );

                    return resposta.ToExecutionResponse();
                }

                var modelCupomFiscal = resposta.Model;
                // Fails when the query returns an empty item list; a null first item is checked
                // separately below.
                if (modelCupomFiscal?.Itens?.Count() == 0)
                    throw new Exception("Nenhum item para importação localizado.");

                var cupomFiscal = resposta.Model.Itens.FirstOrDefault();
                if (cupomFiscal == null)
                    throw new Exception("Nenhuma nota localizada para importação.");

                var situacao = cupomFiscal.Situacao;
                var situacaoEncontrada = CupomFiscalHelper.VerificarSituacao(situacao);
                // Only Autorizada and Cancelada pass. Any other situation, including an
                // unrecognised one, throws a ResponseException whose message the first catch
                // returns.
                if (!((situacaoEncontrada == SituacoesNFCe.Autorizada || situacaoEncontrada == SituacoesNFCe.Cancelada)))
                    throw new ResponseException($"Não foi possível importar a nota fiscal com a situação {situacao}.");

                var param = new SolicitacaoEnvioViewModel()
                {
                    CodigoPedido = paramImprtacao.CodigoPedido
                };

                // Only CodigoPedido is carried into the request model, and "Importar" is the
                // action label.
                return TratarNota(param, resultado, cupomFiscal, situacaoEncontrada.Value, "Importar");
            }
            catch (ResponseException e)
            {
                Logger?.WriteError(e.Message);

                msgErro = e.Message;

                return new ExecutionResponse(e);
            }
            catch (Exception e)
            {
                Logger?.WriteError(e);

                msgErro = $"Erro ao importar: {e.GetInnerMostExceptionMessage()}";

                return new ExecutionResponse(e, msgErro);
            }
        }

        /// <summary>
        /// On success, Model holds the service reply or the XML returned by the component.
        /// </summary>
        public async Task<SingleResponse<string>> SolicitarEnvioAsync(SolicitacaoEnvioParam paramSolicEnv)
        {
            SingleResponse<string> retorno = new SingleResponse<string>();

            // This call runs before the try block, so an exception here reaches the caller instead
            // of becoming a failed response.
            var ambienteRemoto = MelvoLix.NFCe.FactoryNFCe.SelecionarAmbienteLocal(paramSolicEnv.ParamServicoNS, modeloDocumentoFiscal);

            try
            {
                string conteudoTx2;

                // NFe and NFCe models use the NFe/NFCe generator; every other model goes through
                // the SAT generator.
                if(FiscalExtensions.VerificarNFeNFCe(paramSolicEnv.ModeloDocFiscal))
                    conteudoTx2 = new GeradorTx2NFeNFCe
                    {
                        Conteudo = paramSolicEnv.Conteudo
                    }.ConverterParaTx2(emiteNFViaComponente);
                else
                    conteudoTx2 = new GeradorTx2Sat()
                    {
                        Conteudo = paramSolicEnv.Conteudo
                    }.ConverterParaTx2(emiteNFViaComponente);

                Logger?.WriteInfo($"Conteúdo TX2 - Início");
                Logger?.WriteInfo(Environment.NewLine + conteudoTx2);
                Logger?.WriteInfo($"Conteúdo TX2 - Fim" + Environment.NewLine);

                var requisicao = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("Arquivo", conteudoTx2)
                    };

                if (!emiteNFViaComponente)
                {
                    Logger?.WriteInfo("Envio NF via NS");
                    // The TX2 travels as the single "Arquivo" pair, and the service response
                    // becomes the result unchanged.
                    retorno = await new ServicoTSNFCe(Logger).EnviarAsync(ambienteRemoto, requisicao);
                    if (retorno?.Model != null)
                        Logger?.WriteInfo(retorno.Model);
                }
                else
                {
                    Logger?.WriteInfo("Envio NF via Componente");
                    // The component path requires ParamSrvCompoTS and stops with the installation
                    // message when it is absent.
                    if (paramSolicEnv.ParamSrvCompoTS == null)
                        throw new Exception("O Componente Fiscal NFCe da GalroNix não está instalado! Faça a instalação antes de prosseguir.");

                    XmlDocument xmlRetorno = new XmlDocument();
                    var cmp = new ComponenteNFCe(paramSolicEnv.ParamSrvCompoTS, Logger);
                    var parametrosParaConfig = parametrosComponenteTS.RetornaDadosConfig(codigoEstacao);

                    // Initialisation with this station's configuration must come before
                    // EmitirNFCe.
                    cmp.Inicializar(parametrosParaConfig).ThrowWhenFalse();

                    // Contingency is allowed only outside batch emission.
                    var parametrosEmissao = new ParamEmissaoNFCe
                    {
                        Conteudotx2 = conteudoTx2,
                        ReenvioNF = false,
                        PermitirContingencia = !paramSolicEnv.EmissaoEmLote,
                        ConfirmarContingencia = paramSolicEnv.ConfirmarContingencia
                    };

                    var retornoNota = cmp.EmitirNFCe(parametrosEmissao);
                    // After EmitirNFCe, the component exposes the returned XML through xDoc.
                    xmlRetorno = cmp.xDoc;

                    if (retornoNota == null || !retornoNota.Success)
                    {
                        // A failed result is rethrown, so the first catch converts its response
                        // into the returned SingleResponse<string>.
                        throw new ResponseException(retornoNota);
                    }

                    retorno.Model = xmlRetorno.InnerXml.ToString();
                    Logger?.WriteInfo(retorno.Model);
                }
            }
            catch (ResponseException e)
            {
                Logger?.WriteError(e.Message);
                retorno = e.Response.ToSingleResponse<string>();
            }
            catch (WebException e)
            {
                // Network errors get their own message.
                Logger?.WriteError(e, "Web");
                retorno = new SingleResponse<string>(e, $"Não foi possível enviar a nota: {e.Message}");
            }
            catch (Exception e)
            {
                Logger?.WriteError(e);
                retorno = new SingleResponse<string>(e);
            }

            return retorno;
        }

        public async Task<ExecutionResponse> ImportarXMLSaaSAsync(ParametroServicoGalroNix paramServico, ImportacaoXmlParametroNFCe paramImportacao)
        {
            ExecutionResponse resultado = null;
            string msgRetorno = null;

            try
            {
                // The online environment depends on TipoAmbiente and the document model, and it
                // needs the authorisation from paramServico before use.
                var paramAmbiente = MelvoLix.NFCe.FactoryNFCe.SelecionarAmbienteOnline(paramServico.TipoAmbiente, modeloDocumentoFiscal);

                paramAmbiente.Autorizacao = paramServico.ObterAutorizacao();

                var paramImportacaoXMLNFCe = new DadosImportacaoXMLNFCe()
                {
                    Grupo = paramServico.Grupo,
                    Cnpj = paramServico.Cnpj,
                    Arquivo = paramImportacao.ConteudoArquivo
                };
                
                resultado = await new ServicoTSNFCe(Logger).ImportarXmlAsync(paramAmbiente, paramImportacaoXMLNFCe);

                // The log stores Message on success and ErrorMessage on failure; nothing is logged
                // when an exception was thrown.
                if (resultado.Success)
                    msgRetorno = resultado.Message;
                else
                    msgRetorno = resultado.ErrorMessage;

                srvLogGeral.Salvar("ImportarXMLSaaSAsync", 0, msgRetorno, paramImportacao.CodigoUsuario);
            }
            catch (ResponseException e)
            {
                Logger?.WriteError(e.Message);

                msgRetorno = e.Message;

                resultado = new ExecutionResponse(e);
            }
            catch (Exception e)
            {
                Logger?.WriteError(e);

                msgRetorno = $"Não foi possível importar o XML: {e.GetInnerMostExceptionMessage()}";

                resultado = new ExecutionResponse(e, msgRetorno);
            }

            return resultado;
        }
    }
}
