/*
 * Keeps the backup history in HISTORICOBACKUP and the state of backup runs in one SITUACAOBACKUP
 * row. Writes validate first; a failed validation raises ResponseException, which is logged and
 * returned as the method's response. Times that are not supplied come from the database clock. The
 * state row is always the one with the lowest CODIGO: ReportarExecucaoBackup creates it on its
 * first call and overwrites it afterwards, and ObterInfoExecucao reads the same row.
 */
using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Backup history (HISTORICOBACKUP) and the state of the last backup runs (SITUACAOBACKUP).
    /// </summary>
    public class ManutencaoBDService : ServiceUnit, IManutencaoBDService
    {
        public SingleResponse<int?> InserirHistorico(NovoHistoricoBackupDto dto)
        {
            try
            {
                // Failure throws ResponseException, handled by the first catch.
                dto.GetValidationResponse().ThrowWhenFalse();

                var historico = new HISTORICOBACKUP();
                dto.CopyPropertiesTo(historico);
                // An unset time (the type's default value) is replaced by the database time; any
                // other value sent by the caller is kept.
                if (historico.DATAHORA == default)
                    historico.DATAHORA = Options.CmdUnit.DbCmd.ObterDataHora();

                return new SingleResponse<int?>(Options.Unit.HistoricoBackup.Add(historico));
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        /// <summary>
        /// The most recent history entry; null data when there is none.
        /// </summary>
        public SingleResponse<HistoricoBackupDto> SelecionarUltimoHistorico()
        {
            try
            {
                var historico = Options.Unit.HistoricoBackup.SelecionarUltimo();
                return new SingleResponse<HistoricoBackupDto>(historico?.MapObject<HistoricoBackupDto>());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<HistoricoBackupDto>(ex);
            }
        }

        /// <summary>
        /// The most recent completed backup made by the given system version (compared by its
        /// text); null data when there is none.
        /// </summary>
        public SingleResponse<HistoricoBackupDto> SelecionarUltimoHistoricoValido(Version versao)
        {
            try
            {
                // A null version disables the version filter, so the newest completed backup of
                // any version qualifies. The match is on text: new Version(2,0) gives "2.0", which
                // does not match a stored "2.0.0".
                var textoVersao = versao?.ToString();
                // STATUS is compared with the enum member's name, so the column must hold that
                // exact text.
                var concluido = BackupStatusOptions.BackupCompleted.ToString();
                // Newest DATAHORA first; ties go to the highest CODIGO, and only one row is
                // fetched.
                var param = new EFSelectParam<HISTORICOBACKUP>
                {
                    Filter = r => r.STATUS == concluido && (textoVersao == null || r.VERSAO == textoVersao),
                    Order = q => q.OrderByDescending(r => r.DATAHORA).ThenByDescending(r => r.CODIGO),
                    Take = 1
                };
                var historico = Options.Unit.HistoricoBackup.Select(param).FirstOrDefault();
                return new SingleResponse<HistoricoBackupDto>(historico?.MapObject<HistoricoBackupDto>());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<HistoricoBackupDto>(ex);
            }
        }

        /// <summary>
        /// Writes the outcome of a backup run onto the single SITUACAOBACKUP row (created on first
        /// use); the attempt time is the database time unless the report carries one.
        /// </summary>
        public IExecutionResponse ReportarExecucaoBackup(ExecucaoBackupParam param)
        {
            try
            {
                param.GetValidationResponse().ThrowWhenFalse();

                // The state row is picked by lowest CODIGO with Take 1; ObterInfoExecucao uses the
                // same query, so both must keep this ordering to read the same row.
                var situacao = Options.Unit.SituacaoBackup.Select(new EFSelectParam<SITUACAOBACKUP>
                {
                    Order = q => q.OrderBy(r => r.CODIGO),
                    Take = 1
                }).FirstOrDefault();

                bool nova = situacao == null;
                situacao = situacao ?? new SITUACAOBACKUP();
                // The report's properties are copied by name onto either the stored row or a fresh
                // one.
                param.CopyPropertiesTo(situacao);
                // If no attempt time is set after the copy, the database time is used.
                if (situacao.ULTIMATENTATIVAEM == null)
                    situacao.ULTIMATENTATIVAEM = Options.CmdUnit.DbCmd.ObterDataHora();

                // Add on first use, otherwise Modify, so repeated reports update one row instead
                // of adding rows.
                if (nova)
                    Options.Unit.SituacaoBackup.Add(situacao);
                else
                    Options.Unit.SituacaoBackup.Modify(situacao);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// The state of the backup runs; null data before the first report.
        /// </summary>
        public SingleResponse<InfoExecucaoDto> ObterInfoExecucao()
        {
            try
            {
                // Uses the same lowest-CODIGO rule as ReportarExecucaoBackup; with no row yet, the
                // data is null.
                var situacao = Options.Unit.SituacaoBackup.Select(new EFSelectParam<SITUACAOBACKUP>
                {
                    Order = q => q.OrderBy(r => r.CODIGO),
                    Take = 1
                }).FirstOrDefault();

                return new SingleResponse<InfoExecucaoDto>(situacao?.MapObject<InfoExecucaoDto>());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<InfoExecucaoDto>(ex);
            }
        }
    }
}
