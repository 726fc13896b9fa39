/*
 * Looks up fiscal notes either in a local environment or online, and parses the raw reply into a
 * RetornoConsultaNF. The parser receives the same field list that was sent with the query.
 * RetornarDadosConsultaOffline builds the local query shape. ConsultarNotaLocalPorNumeroSerieAsync
 * adds an access-key filter to it, runs ConsultarNotaLocalAsync and keeps the first note returned.
 * The shared modeloDocumentoFiscal field chooses the field list, the environment and how the
 * parser reads the reply. Errors raised inside the try blocks come back as unsuccessful responses
 * instead of propagating.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFCe;


namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService : ServiceContext
    {
        #region Consulta de nota

        /// <summary>
        /// Retorna as parametros para consulta offline da nota
        /// </summary>
        /// <returns></returns>
        private DadosConsultaLocalNFCe RetornarDadosConsultaOffline()
        {

            // Offline is set here, so every query built by this method is marked local whatever
            // the document model.
            DadosConsultaLocalNFCe dadosConsulta = new() { Offline = true };

            if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
            {
                // The comma-separated constant becomes an ordered list of field names, and
                // ConsultarNotaLocalAsync later passes that same order to the parser.
                dadosConsulta.Campos = CamposNF.CamposConsultaOffline.Split(',').ToList();
            }
            else
            {
                // Any model other than NFCe uses the alternative field list and also sends the
                // extra "Consulta" parameter.
                dadosConsulta.Campos = CamposNF.CamposConsultaOfflineSat.Split(',').ToList();
                dadosConsulta.Parametros.Add(new("Consulta", "SAT"));
            }

            return dadosConsulta;
        }

        public async Task<SingleResponse<RetornoConsultaNF>> ConsultarNotaLocalAsync(ParametroServicoNeverStop paramServico, DadosConsultaLocalNFCe dadosConsulta)
        {
            SingleResponse<RetornoConsultaNF> response = null;
            // The environment is chosen before the try block, so an exception thrown here reaches
            // the caller instead of becoming a failed response.
            AmbienteNFCe ambiente = FactoryNFCe.SelecionarAmbienteLocal(paramServico, modeloDocumentoFiscal);

            try
            {
                ServicoTSNFCe serv = new(Logger);
                var respostaSoliticacao = await serv.ConsultarAsync(ambiente, dadosConsulta);

                // The raw reply is logged before its success flag is checked, so failed calls are
                // logged as well.
                Logger?.WriteInfo("Retorno: " + respostaSoliticacao.Model);

                if (!respostaSoliticacao.Success)
                {
                    // Throwing sends the failure to the ResponseException handler below, which
                    // logs it and returns its message.
                    throw new ResponseException(respostaSoliticacao);
                }
                // The requested fields are passed as an array so the parser can map reply values
                // back to field names.
                response = new RetornoConsultaNFParser(Logger, modeloDocumentoFiscal).Parse(respostaSoliticacao.Model, dadosConsulta.Campos.ToArray());

                // A parse failure is only logged; the unsuccessful response is still returned to
                // the caller.
                if (!response.Success)
                {
                    Logger?.WriteResponse(response);
                }
            }
            catch (ResponseException ex)
            {
                Logger?.WriteError(ex, "Response");
                response = new SingleResponse<RetornoConsultaNF>(false, ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                Logger?.WriteError(ex, "TaskCanceled");
                // A timeout or cancelled call gets its own log tag and returns only the innermost
                // exception message.
                response = new SingleResponse<RetornoConsultaNF>(false, "Erro na consulta da nota: " + ex.GetInnerMostExceptionMessage());
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                response = new SingleResponse<RetornoConsultaNF>(false, "Erro ao consultar a nota: " + ex.GetInnerMostExceptionMessage());
            }

            return response;
        }

        public async Task<SingleResponse<RetornoConsultaNF>> ConsultarNotaOnlineAsync(ParametroServicoGalroNix paramServico, ConsultaParametroNFCe paramConsulta)
        {
            SingleResponse<RetornoConsultaNF> response = null;
            // The online environment and its authorization are set up outside the try block, so
            // errors here are not converted into a response.
            AmbienteNFCe ambiente = FactoryNFCe.SelecionarAmbienteOnline(paramServico.TipoAmbiente, modeloDocumentoFiscal);

            ambiente.Autorizacao = paramServico.ObterAutorizacao();

            try
            {
                ServicoTSNFCe serv = new(Logger);

                // The filter and field list come from the caller unchanged. The group and CNPJ
                // identify whose notes are searched.
                DadosConsultaOnlineNFCe dados = new()
                {
                    Grupo = paramServico.Grupo,
                    Cnpj = paramServico.Cnpj,
                    Filtro = paramConsulta.Filtros,
                    Campos = paramConsulta.Campos,
                    Ordem = "",
                };
                var respostaConsulta = await serv.ConsultarOnlineAsync(ambiente, dados);

                if (!respostaConsulta.Success)
                {
                    throw new ResponseException(respostaConsulta);
                }
                // The parser gets the field list from dados, which is the same list that was sent
                // online.
                response = new RetornoConsultaNFParser(Logger, modeloDocumentoFiscal).Parse(respostaConsulta.Model, dados.Campos.ToArray());

                if (!response.Success)
                {
                    // Unlike the local query, the raw online reply is logged only when parsing
                    // fails.
                    Logger?.WriteInfo("Retorno: " + respostaConsulta.Model);
                    Logger?.WriteResponse(response);
                }
            }
            catch (ResponseException ex)
            {
                response = new SingleResponse<RetornoConsultaNF>(ex);
                Logger?.WriteError(ex, "Response");
            }
            catch (Exception ex)
            {
                response = new SingleResponse<RetornoConsultaNF>(ex, "Erro ao consultar a nota.");
                Logger?.WriteError(ex);
            }

            return response;
        }

        /// <summary>
        /// Consultar nota na base de dados local
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<SingleResponse<DadosNFViewModel>> ConsultarNotaLocalPorNumeroSerieAsync(ParametroServicoNeverStop paramServico, NumeroSerieNFViewModel model)
        {
            SingleResponse<DadosNFViewModel> response = null;
            // Starts from the local query shape, so the field list and any extra parameter already
            // depend on the document model.
            DadosConsultaLocalNFCe dadosConsulta = RetornarDadosConsultaOffline();

            if (modeloDocumentoFiscal == ModelosDocumentoFiscal.NFCe)
            {
                // Both branches filter on the access key taken from model.Chave.
                dadosConsulta.Filtro.Add(new("chavenota", model.Chave));
            }
            else
            {
                dadosConsulta.Filtro.Add(new("chavenota", model.Chave));
            }

            try
            {
                var respostaConsulta = await ConsultarNotaLocalAsync(paramServico, dadosConsulta);

                if (!respostaConsulta.Success)
                {
                    // A failed lookup is returned as a response of the view-model type and is not
                    // logged again here.
                    return respostaConsulta.ToSingleResponse<DadosNFViewModel>();
                }

                // Only the first matching note is used. Any further matches are ignored.
                DadosNFViewModel nota = respostaConsulta.Model.Itens.FirstOrDefault();

                if (nota == null)
                {
                    // An empty result is thrown and caught just below, so the caller gets a failed
                    // response carrying this message.
                    throw new Exception("Nenhuma nota localizada para importação.");
                }

                response = new SingleResponse<DadosNFViewModel>(nota);
            }
            catch (Exception ex)
            {
                response = new SingleResponse<DadosNFViewModel>(false, "Erro ao consultar a nota local: " + ex.GetInnerMostExceptionMessage());
                Logger?.WriteError(ex);
            }

            return response;
        }
        #endregion

        /// <summary>
        /// Verifica a situação da nota pela situação informada ou, na falta dela, pelo código de status.
        /// </summary>
        /// <param name="dadosNF"></param>
        /// <returns></returns>
        private SituacoesNFCe VerificarSituacaoSemModoEntrada(DadosNFViewModel dadosNF)
        {
            // When a situation text is present it takes priority; GetValueOrDefault turns an
            // unrecognised text into the enum's default value.
            if (!string.IsNullOrEmpty(dadosNF.Situacao))
            {
                return CupomFiscalHelper.VerificarSituacao(dadosNF.Situacao).GetValueOrDefault();
            }

            // With no situation text, the status is derived from the numeric status code together
            // with the document model.
            return CupomFiscalHelper.VerificarAutorizacao(Helper.ToInt16(dadosNF.CodStat), "", modeloDocumentoFiscal);
        }
    }
}
