/*
 * Mirrors the NFC-e service for NF-e: it lists the invoices of a period for XML validation, hands
 * out pending invoices in pages ordered by code, marks a single invoice archived with its XML
 * path, and resets the marks in bulk. Paging is keyset-based: each call returns codes above the
 * last one the caller passes, so the caller does not depend on offsets. An invoice whose
 * CONSOLIDADOEM is set no longer appears in later pages. All methods log any exception and return
 * a failure response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.Providers.Application;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Fiscal.NFeNFCeModels;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Fiscal {

    public class NFeService : ServiceUnit, INFeService {

        /// <summary>
        /// Selects the NF-e issued in the period that carry an access key and whose CODIGOSITUACAO
        /// is 1 (autorizada) or 2 (cancelada), ordered by code and mapped for validation.
        /// </summary>
        public ListResponse<NFInfoValidacaoXml> ListarComXmlEsperadoPorPeriodo(Intervalo<DateTime> periodo) {

            DateTime inicio = periodo.Inicio;
            DateTime termino = periodo.Termino;

            short autorizada = 1;
            short cancelada = 2;

            try {
                // The start is inclusive and termino is exclusive, so an invoice issued exactly at
                // termino belongs to the next period.
                var param = new EFSelectParam<NFE>
                {
                    Filter = r => r.DATAHORAEMISSAO >= inicio && r.DATAHORAEMISSAO < termino && r.CHAVEACESSO != null && (r.CODIGOSITUACAO == autorizada || r.CODIGOSITUACAO == cancelada),
                    Order = r => r.OrderBy(s => s.CODIGO),
                };
                return new ListResponse<NFInfoValidacaoXml>(Options.Unit.Nfe.Select(param).Select(r => MapperNFe.MapInfoValidacaoXml(r)).ToList());
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                // The exception is logged here but is not placed in the response. Only false and
                // the message are given.
                return new ListResponse<NFInfoValidacaoXml>(false, "Erro ao consultar as NF-e do período.");
            }
        }

        public ListResponse<NFInfoConsolidacao> PesquisarNotasConsolidar(
            PesquisaConsolidacaoOpcoes opcoes
        ) {
            // Without UltimoCodigo, paging starts at 0. For example, a caller that last got code
            // 500 passes 500, and with Quantidade 100 it receives up to 100 codes starting from
            // 501.
            long ultimocodigo = opcoes.UltimoCodigo ?? 0;
            try {
                // Only invoices tied to a station, issued from EmissaoPartirDe on and not yet
                // archived are returned. The codes come lowest first, limited to Quantidade rows.
                var param = new EFSelectParam<NFE>
                {
                    Filter = r => r.CODIGOESTACAO != null && r.DATAHORAEMISSAO >= opcoes.EmissaoPartirDe && r.CONSOLIDADOEM == null && r.CODIGO > ultimocodigo,
                    Order = r => r.OrderBy(s => s.CODIGO),
                    Take = opcoes.Quantidade
                };
                IEnumerable<NFE> notas = Options.Unit.Nfe.Select(param);
                List<NFInfoConsolidacao> retornos = new List<NFInfoConsolidacao>();
                NFInfoConsolidacao info;
                foreach (NFE n in notas) {
                    info = MapperNFe.MapInfoConsolidacao(n);
                    retornos.Add(info);
                }
                return new ListResponse<NFInfoConsolidacao>(retornos);
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                return new ListResponse<NFInfoConsolidacao>(xe, "Ocorreu um erro ao consultar os dados.");
            }
        }

        /// <summary>
        /// Records the archive time and XML path of one NF-e. Repeat calls for an archived invoice
        /// succeed without overwriting the first record.
        /// </summary>
        public IExecutionResponse ConsolidarArquivo(long codigo, string caminho) {
            try {
                NFE nfe = Options.Unit.Nfe.Find(codigo);
                if (nfe is null) {
                    // If the key is missing and this throws, the catch below turns the exception
                    // into a failure response.
                    DBKeyNotFoundException.Throw("NFe", codigo);
                }
                if (nfe.CONSOLIDADOEM != null) {
                    return new ExecutionResponse(true, "Nota já consolidada.");
                }
                // Setting CONSOLIDADOEM takes the invoice out of PesquisarNotasConsolidar, whose
                // filter needs it to be null. The time is read through Options.Unit.Db instead of
                // the local clock.
                nfe.CONSOLIDADOEM = Options.Unit.Db.ObterDataHoraServidor();
                nfe.CAMINHOXML = caminho;
                nfe.ARQUIVOCOPIADO = OpcoesSN.Sim;
                // All three fields are assigned before the single Modify call.
                Options.Unit.Nfe.Modify(nfe);
                Logger?.WriteInfo($"NF-e {codigo} consolidada com arquivo: '{caminho}'");
                return new ExecutionResponse();
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                return new ListResponse<NFInfoConsolidacao>(xe, "Ocorreu um erro ao consultar os dados.");
            }
        }

        /// <summary>
        /// Reads the fiscal sync config with argument true and gives its InicioGravacaoArquivoEm to
        /// the NF-e bulk command. The returned count is only used for the log.
        /// </summary>
        public IExecutionResponse RemoverConsolidacao() {
            try {
                var config = ConfiguracaoFlyweight.GetFiscalSyncConfig(true);
                int? atualizados = Options.CmdUnit.NfeCmd.RemoverConsolidacao(config.InicioGravacaoArquivoEm);
                // A null count shows as an empty value in this message.
                Logger?.WriteInfo($"NF-e: {atualizados} arquivos atualizados.");
                return new ExecutionResponse();
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                return new ListResponse<NFInfoConsolidacao>(xe, "Ocorreu um erro ao atualizar os dados.");
            }
        }

    }

}
