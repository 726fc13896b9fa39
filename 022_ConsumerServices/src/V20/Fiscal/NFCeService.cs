/*
 * Supports archiving of NFC-e XML files: it lists the invoices of a period for XML checks, pages
 * through invoices not yet archived, marks one as archived with its file path, and clears those
 * marks through a bulk command. A caller pages with PesquisarNotasConsolidar, passing the last
 * code it received, then calls ConsolidarArquivo for each invoice. The CONSOLIDADOEM column is the
 * state these steps share: null means the invoice is pending, and a value means it is done and
 * leaves later pages. Every method catches all exceptions, logs them and returns a failure
 * response instead of throwing.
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

    public class NFCeService : ServiceUnit, INFCeService {

        /// <summary>
        /// Returns, ordered by code and mapped for XML validation, the NFC-e issued in the period
        /// that have an access key and whose SITUACAONFCE is 1 (autorizada) or 2 (cancelada).
        /// </summary>
        public ListResponse<NFInfoValidacaoXml> ListarComXmlEsperadoPorPeriodo(Intervalo<DateTime> periodo) {

            DateTime inicio = periodo.Inicio;
            DateTime termino = periodo.Termino;

            short autorizada = 1;
            short cancelada = 2;

            try {
                // The period is half-open: an invoice issued exactly at termino is left out, so
                // back-to-back periods such as one day and the next never return the same invoice
                // twice.
                var param = new EFSelectParam<NFCE>
                {
                    Filter = r => r.DATAHORAEMISSAO >= inicio && r.DATAHORAEMISSAO < termino && r.CHAVEACESSO != null && (r.SITUACAONFCE == autorizada || r.SITUACAONFCE == cancelada),
                    Order = r => r.OrderBy(s => s.CODIGO),
                };
                return new ListResponse<NFInfoValidacaoXml>(Options.Unit.Nfce.Select(param).Select(r => MapperNFCe.MapInfoValidacaoXml(r)).ToList());
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                // Unlike the other methods, this failure response is built from false and a
                // message and does not carry the exception.
                return new ListResponse<NFInfoValidacaoXml>(false, "Erro ao consultar as NFC-e do período.");
            }
        }

        public ListResponse<NFInfoConsolidacao> PesquisarNotasConsolidar(
            PesquisaConsolidacaoOpcoes opcoes
        ) {
            // A null UltimoCodigo becomes 0, so the first page starts with the codes above 0.
            long ultimocodigo = opcoes.UltimoCodigo ?? 0;
            try {
                // Returns unarchived, station-bound invoices issued from EmissaoPartirDe on,
                // lowest code first, at most Quantidade. A caller continues from the last code
                // it got.
                var param = new EFSelectParam<NFCE>
                {
                    Filter = r => r.CODIGOESTACAO != null && r.DATAHORAEMISSAO >= opcoes.EmissaoPartirDe && r.CONSOLIDADOEM == null && r.CODIGO > ultimocodigo,
                    Order = r => r.OrderBy(s => s.CODIGO),
                    Take = opcoes.Quantidade
                };
                IEnumerable<NFCE> notas = Options.Unit.Nfce.Select(param);
                List<NFInfoConsolidacao> retornos = new List<NFInfoConsolidacao>();
                NFInfoConsolidacao info;
                foreach (NFCE n in notas) {
                    info = MapperNFCe.MapInfoConsolidacao(n);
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
        /// Marks one NFC-e as archived at the given path. For an invoice that is already archived
        /// it returns success and keeps the stored time and path unchanged.
        /// </summary>
        public IExecutionResponse ConsolidarArquivo(long codigo, string caminho) {
            try {
                NFCE nfce = Options.Unit.Nfce.Find(codigo);
                if (nfce is null) {
                    // If this throws, the catch below logs it and returns a failure response.
                    DBKeyNotFoundException.Throw("NFCe", codigo);
                }
                if (nfce.CONSOLIDADOEM != null) {
                    return new ExecutionResponse(true, "Nota já consolidada.");
                }
                // Once CONSOLIDADOEM is set, PesquisarNotasConsolidar skips this invoice, because
                // that query keeps only rows where it is null. The time comes from Options.Unit.Db
                // rather than the local clock.
                nfce.CONSOLIDADOEM = Options.Unit.Db.ObterDataHoraServidor();
                nfce.CAMINHOXML = caminho;
                nfce.ARQUIVOCOPIADO = OpcoesSN.Sim;
                // Modify runs only after all three fields are set, so the time, the path and the
                // copied flag are passed to it together.
                Options.Unit.Nfce.Modify(nfce);
                Logger?.WriteInfo($"NFC-e {codigo} consolidada com arquivo: '{caminho}'");
                return new ExecutionResponse();
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                return new ListResponse<NFInfoConsolidacao>(xe, "Ocorreu um erro ao consultar os dados.");
            }
        }

        /// <summary>
        /// Passes InicioGravacaoArquivoEm, read from the fiscal sync config called with true, to
        /// the NFC-e bulk command. The count it returns is only logged.
        /// </summary>
        public IExecutionResponse RemoverConsolidacao() {
            try {
                var config = ConfiguracaoFlyweight.GetFiscalSyncConfig(true);
                int? atualizados = Options.CmdUnit.NfceCmd.RemoverConsolidacao(config.InicioGravacaoArquivoEm);
                // If the command returns a null count, the log message shows an empty value.
                Logger?.WriteInfo($"NFC-e: {atualizados} arquivos atualizados.");
                return new ExecutionResponse();
            }
            catch (Exception xe) {
                Logger?.WriteException(xe);
                return new ListResponse<NFInfoConsolidacao>(xe, "Ocorreu um erro ao atualizar os dados.");
            }
        }

    }

}
