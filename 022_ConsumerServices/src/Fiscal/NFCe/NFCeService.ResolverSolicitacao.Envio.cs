/*
 * Resolves a send request raised at the point of sale. It loads the request record and builds a
 * SolicitacaoEnvioViewModel from it. It then runs the local processing and the online processing
 * one after the other, and merges their messages and their updated, ignored and imported note
 * sets. The attempt counter is then incremented. The request is closed when any note was touched,
 * or when both sides report that no item was found. The returned ExecutionResponse gives the
 * counts or explains that nothing was done.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.PaymentHub;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFCe;


namespace Consumer.Services.Fiscal.NFCe
{

    public partial class NFCeService : ServiceContext
    {
        /// <summary>
        /// Resolver uma solicitação de envio pelo PDV.
        /// Isto é, procura as notas localmente e online
        /// para serem enviadas.
        /// </summary>
        /// <param name="paramServicoNS"></param>
        /// <param name="paramServicoTS"></param>
        /// <param name="codSolicitacao"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<IExecutionResponse> ProcessarSolicitacaoEnvioAsync(ParametroServicoNeverStop paramServicoNS, ParametroServicoGalroNix paramServicoTS, long codSolicitacao)
        {
            IExecutionResponse response = null;
            List<ValidationResult> mensagens = new();
            SOLICNFINFO solic = null;
            SolicitacaoEnvioViewModel solicenvio = null;
            // Collects the note sets from both sides so that the close-or-keep decision looks at
            // their combined result.
            ResultadoProcessamentoNota procnota = new();
            string msg = null;
            // Counts the sides that reported no items; it is later compared against the two
            // results in listaResultados.
            int qtditensnaoencontrados = 0;
            bool baixarsolicitacao = false;

            try
            {
                //Verificar a solicitação
                var respostaSolicitacao = srvSolicitacao.Selecionar(codSolicitacao);
                if (!respostaSolicitacao.Success)
                {
                    throw new ResponseException(respostaSolicitacao);
                }
                if (respostaSolicitacao.Model == null)
                {
                    throw new RuleValidationException($"Solicitação {codSolicitacao} não encontrada!");
                }

                solic = respostaSolicitacao.Model;
                // CODPEDIDO.Value throws when the order code is null, and the catch below turns
                // that into a failed response.
                solicenvio = new SolicitacaoEnvioViewModel
                {
                    Codigo = solic.CODIGO,
                    CodNF = solic.NFINFO.B03_CNF,
                    Serie = solic.NFINFO.B07_SERIE,
                    CodigoPedido = solic.NFINFO.CODPEDIDO.Value,
                    CodNFInfo = solic.CODNFINFO,
                };
                msg = $"Solicitação: {solicenvio.Codigo}, CodNF: {solicenvio.CodNF}, Serie: {solicenvio.Serie}";
                Logger?.WriteInfo(msg);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex);
                response = new ExecutionResponse(ex);
            }

            // A response exists at this point only if loading failed, so processing stops before
            // either side runs.
            if (response != null)
            {
                return response;
            }


            // The online side runs even when the local side fails. Both results are evaluated
            // together below.
            var resultadosolicitacaolocal = await ProcessarSolicitacaoEnvioLocalAsync(paramServicoNS, solicenvio);

            var resultadosolicitacaoonline = await ProcessarSolicitacaoEnvioOnlineAsync(paramServicoTS, solicenvio);

            List<SingleResponse<ResultadoProcessamentoNota>> listaResultados = new() { resultadosolicitacaolocal, resultadosolicitacaoonline };
            foreach (var resultado in listaResultados)
            {
                // ErrorMessage is preferred over Message, and at most one message per side is
                // added from it.
                msg = resultado.ErrorMessage ?? resultado.Message;
                if (!string.IsNullOrEmpty(msg))
                {
                    mensagens.Add(new ValidationResult(msg));
                }
                if (resultado.Model != null)
                {
                    if (resultado.Model.Mensagens != null)
                    {
                        resultado.Model.Mensagens.ForEach(r => mensagens.Add(new ValidationResult(r)));
                    }

                    procnota.NotasAtualizadas.Incorporar(resultado.Model.NotasAtualizadas);
                    procnota.NotasIgnoradas.Incorporar(resultado.Model.NotasIgnoradas);
                    procnota.NotasImportadas.Incorporar(resultado.Model.NotasImportadas);
                    if (resultado.Model.NenhumItemEncontrado)
                    {
                        qtditensnaoencontrados++;
                    }
                }
            }

            // Attempts are incremented on every run, whether or not the request is closed. A
            // failure here is only logged, because response is reassigned below.
            response = srvSolicitacao.IncrementarTentativas(solic.CODIGO);
            if (!response.Success)
            {
                Logger?.WriteResponse(response);
            };

            //Atualizar notas
            if (procnota.NotasImportadas.Itens.Count > 0 || procnota.NotasAtualizadas.Itens.Count > 0 || procnota.NotasIgnoradas.Itens.Count > 0)
            {
                baixarsolicitacao = true;
                msg = "Processamento de solicitações de envio";
            }
            else if (qtditensnaoencontrados == listaResultados.Count)
            {
                baixarsolicitacao = true;
                msg = "A solicitação não gerou notas";
            }

            if (baixarsolicitacao)
            {
                // A failure to close is logged, but the success response below is still returned.
                response = srvSolicitacao.Baixar(solic.CODIGO, msg);
                if (!response.Success)
                {
                    Logger?.WriteResponse(response);
                }


                // The message counts imported and updated notes; ignored notes also close the
                // request but are not counted here.
                response = new ExecutionResponse(true, $"A solicitação {solic.CODIGO} importou {procnota.NotasImportadas.Itens.Count} e atualizou {procnota.NotasAtualizadas.Itens.Count} notas.");
            }
            else
            {
                response = new ExecutionResponse(false, $"A solicitação {solic.CODIGO} não importou ou atualizou notas.");
            }
            Logger?.WriteResponse(response);

            return response;
        }

    }
}
