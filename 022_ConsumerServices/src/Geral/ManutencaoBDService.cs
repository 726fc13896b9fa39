/*
 * Keeps database backup bookkeeping through the inherited Db context: pruning old backup history
 * and files, recording cloud upload attempts per service and file type, and reporting whether
 * backups and their syncs are healthy. ExcluirBackupsAntigos asks ListarArquivosIgnorar which
 * HISTORICOBACKUP codes to keep, then deletes every other record and its file.
 * VerificarUltimoBackupSincronizado reads the SITUACAOBACKUP row and calls
 * VerificarArquivoSincronizado to compare its last successful file with the SINCRONIZACAOBACKUP
 * row for the service. AtualizarSituacaoUpload writes an upload outcome back to that row.
 * VerificarSucessoBackup turns SITUACAOBACKUP and the DbBackup sync rows into warning messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using ApiClient.Abstractions.CloudDrives;
using Consumer.Common.Backups;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using SucessoBackupViewModel = Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels.SucessoBackupViewModel;

namespace Consumer.Services.Geral
{
    public class ManutencaoBDService : ServiceContext
    {
        public ManutencaoBDService()
        {
        }

        public ManutencaoBDService(ILogger logger, DbAccessSettings settings) : base(logger, settings)
        {
        }

        /// <summary>
        /// Returns the CODIGO values to keep: every backup from the calendar day of the newest
        /// backup onward, plus, for each of the manterUltimosDias most recent earlier days that
        /// have backups, only that day's highest CODIGO. Example: codes 40–42 on day D, max 39 on
        /// D-1, none on D-2 and max 35 on D-3, with manterUltimosDias 2, gives 42, 41, 40, 39, 35.
        /// </summary>
        private List<int> ListarArquivosIgnorar(int manterUltimosDias)
        {
            List<int> resultado = new List<int>();

            // The newest backup is chosen by highest CODIGO, not by DATAHORA.
            HISTORICOBACKUP ultimoBackup = Db.HISTORICOBACKUP
                .OrderByDescending(r => r.CODIGO)
                .Take(1)
                .FirstOrDefault();

            // An empty history yields an empty keep list, and the caller then has nothing to
            // delete anyway.
            if (ultimoBackup == null)
            {
                return resultado;
            }

            // Truncating to midnight makes the filter below keep every backup of that whole day,
            // not just those after the newest one's time.
            DateTime ultimodiabackup = ultimoBackup.DATAHORA.Date;

            IQueryable<HISTORICOBACKUP> backupsUltimoDia = Db.HISTORICOBACKUP.Where(r => r.DATAHORA >= ultimodiabackup);

            backupsUltimoDia
                .Select(r => new { Codigo = r.CODIGO })
                .OrderByDescending(r => r.Codigo)
                .ToList()
                .ForEach(r => resultado.Add(r.Codigo));

            // Earlier backups are grouped per calendar day with DbFunctions.TruncateTime, which
            // Entity Framework translates to SQL. Groups are ordered newest day first so Take
            // keeps the most recent days.
            var backupsPorDia = Db.HISTORICOBACKUP
                .Where(hist => hist.DATAHORA < ultimodiabackup)
                .GroupBy(hist => DbFunctions.TruncateTime(hist.DATAHORA))
                .OrderByDescending(grp => grp.Key);

            // The day groups are materialised before Take limits them to manterUltimosDias. A
            // value of zero or less keeps no earlier days.
            Helper.ForEach(
                backupsPorDia
                    .Select(grp => new { Data = grp.Key, UltimoCodigoData = grp.Max(s => s.CODIGO) })
                    .ToList()
                    .Take(manterUltimosDias),
                r => resultado.Add(r.UltimoCodigoData));

            return resultado;
        }

        /// <summary>
        /// Deletes every HISTORICOBACKUP record not on the keep list, lowest code first, along with
        /// its file at PASTA combined with ARQUIVO when that file exists. Returns a response
        /// carrying a success message, or a failed response whose message depends on the exception
        /// type.
        /// </summary>
        public IExecutionResponse ExcluirBackupsAntigos(int manterUltimosDias)
        {
            IExecutionResponse resposta = null;
            string mensagemErro = null;
            string caminhoArquivo = null;

            try
            {
                List<int> arquivosignorar = ListarArquivosIgnorar(manterUltimosDias);

                // Contains on the in-memory list is sent to the database as an IN filter.
                List<HISTORICOBACKUP> historicos = Db.HISTORICOBACKUP
                    .Where(r => arquivosignorar.Contains(r.CODIGO) == false)
                    .OrderBy(r => r.CODIGO)
                    .ToList();

                foreach (HISTORICOBACKUP historico in historicos)
                {
                    caminhoArquivo = Path.Combine(historico.PASTA, historico.ARQUIVO);

                    // Each record is saved on its own before its file is removed. An exception
                    // therefore stops the loop with earlier deletions already committed, and the
                    // current record may be gone while its file stays on disk.
                    Db.Entry(historico).State = EntityState.Deleted;
                    Db.SaveChanges();

                    if (File.Exists(caminhoArquivo))
                    {
                        File.Delete(caminhoArquivo);
                    }
                }

                resposta = new ExecutionResponse { Message = ManutencaoBDServiceRes.UltimosArquivosBackupExcluidos };
            }
            catch (DataException ex)
            {
                // DataException and IOException are matched before the general Exception. Each
                // case puts its own resource message before the innermost exception text.
                mensagemErro = ManutencaoBDServiceRes.ErroRemoverRegistrosHistorico + " " + ex.GetInnerMostException()?.ToString();
            }
            catch (IOException ex)
            {
                mensagemErro = ManutencaoBDServiceRes.ErroManipulacaoArquivos + " " + ex.GetInnerMostException()?.ToString();
            }
            catch (Exception ex)
            {
                mensagemErro = ManutencaoBDServiceRes.ErroExcluirHistorico + " " + ex.GetInnerMostException()?.ToString();
            }

            // On success mensagemErro stays null and the success response is returned. Any caught
            // error replaces it with a failed one.
            if (mensagemErro != null)
            {
                resposta = new ExecutionResponse(false, mensagemErro);
            }

            return resposta;
        }

        /// <summary>
        /// Finds the sync row for the service name and file type and reports in Model whether its
        /// last synced file equals arquivoSincronizacao. A missing row, an empty file name or a
        /// missing success date give Model false with a true success flag; only a match gives true.
        /// </summary>
        public SingleResponse<bool?> VerificarArquivoSincronizado(UploadServiceViewModel servico, string arquivoSincronizacao)
        {
            SingleResponse<bool?> resposta = null;

            try
            {
                SINCRONIZACAOBACKUP sincronizacao = Db.SINCRONIZACAOBACKUP
                    .Where(r => r.SERVICO == servico.ServiceName && r.TIPOARQUIVO == servico.FileType)
                    .FirstOrDefault();

                if (sincronizacao == null || string.IsNullOrEmpty(sincronizacao.ULTIMOARQUIVOSINCRONIZADO))
                {
                    resposta = new SingleResponse<bool?>(true, ManutencaoBDServiceRes.NenhumBackupFoiSincronizado, false);
                }
                else if (!sincronizacao.ULTIMOSUCESSOEM.HasValue)
                {
                    resposta = new SingleResponse<bool?>(true, ManutencaoBDServiceRes.DataUltimoBackupSucessoNula, false);
                }
                else if (sincronizacao.ULTIMOARQUIVOSINCRONIZADO != null && sincronizacao.ULTIMOARQUIVOSINCRONIZADO != arquivoSincronizacao)
                {
                    // The comparison is exact ordinal string equality, so a path differing only in
                    // case or form counts as not synced.
                    resposta = new SingleResponse<bool?>(true, string.Format(ManutencaoBDServiceRes.UltimoArquivoSincronizado, sincronizacao.ULTIMOARQUIVOSINCRONIZADO), false);
                }

                // Reached only when a row exists with a file name and a success date, and that
                // name equals arquivoSincronizacao.
                if (resposta == null)
                {
                    resposta = new SingleResponse<bool?>(true, string.Format(ManutencaoBDServiceRes.ArquivoEstaSincronizado, sincronizacao.ULTIMOARQUIVOSINCRONIZADO), true);
                }
            }
            catch (Exception ex)
            {
                // The error is logged when a Logger is set and returned as an exception response
                // instead of being thrown.
                Logger?.WriteException(ex);
                resposta = new SingleResponse<bool?>(ex, "Ocorreu um erro ao consultar o arquivo.");
            }

            return resposta;
        }

        /// <summary>
        /// Decides whether the last successful backup still needs uploading. If it is already
        /// synced, the sync check response is converted and returned. With no successful backup
        /// recorded, a failure without Model is returned. Otherwise a failure response is returned
        /// whose Model names the file to upload.
        /// </summary>
        public SingleResponse<UploadFileViewModel> VerificarUltimoBackupSincronizado(UploadServiceViewModel servico)
        {
            SingleResponse<bool?> respostaSincronizacao;
            UploadFileViewModel arquivo;

            // SITUACAOBACKUP is read as a single-row table; with no ordering, FirstOrDefault takes
            // whichever row the database returns first.
            SITUACAOBACKUP situacao = Db.SITUACAOBACKUP.FirstOrDefault();

            if (situacao != null && !string.IsNullOrEmpty(situacao.ULTIMOARQUIVOSUCESSO))
            {
                respostaSincronizacao = VerificarArquivoSincronizado(servico, situacao.ULTIMOARQUIVOSUCESSO);

                // A null Model, as after an error in the check, counts as not synced, so an error
                // leads on to building the upload file.
                if (respostaSincronizacao.Model.GetValueOrDefault())
                {
                    return respostaSincronizacao.ToSingleResponse<UploadFileViewModel>();
                }
            }

            if (situacao == null || string.IsNullOrEmpty(situacao.ULTIMOARQUIVOSUCESSO))
            {
                return new SingleResponse<UploadFileViewModel>(false, ManutencaoBDServiceRes.BackupNaoSincronizado);
            }

            // Reached only when a successful file name exists and it is not yet synced.
            string nomeDiaSemana = situacao.ULTIMOSUCESSOEM.GetWeekDayName();

            // The upload name is the GetWeekDayName result for ULTIMOSUCESSOEM plus the stored
            // file's extension, such as ".bak", while FilePath keeps the full stored path.
            arquivo = new UploadFileViewModel
            {
                FilePath = situacao.ULTIMOARQUIVOSUCESSO,
                Name = nomeDiaSemana + Path.GetExtension(situacao.ULTIMOARQUIVOSUCESSO)
            };

            return new SingleResponse<UploadFileViewModel>(false, ManutencaoBDServiceRes.BackupNaoSincronizado) { Model = arquivo };
        }

        /// <summary>
        /// Creates or updates the SINCRONIZACAOBACKUP row keyed by service name and file type with
        /// the outcome of an upload, and stamps the attempt time in both cases. Success clears the
        /// error count and records the time, the file path and the message; failure increments the
        /// count and stores the error message.
        /// </summary>
        public IExecutionResponse AtualizarSituacaoUpload(UploadServiceViewModel servico, UploadFileViewModel modelo, IExecutionResponse respostaUpload)
        {
            IExecutionResponse resposta;
            // Read once, so on success the attempt and success times are identical.
            DateTime agora = DateTime.Now;
            bool novoRegistro = false;

            try
            {
                SINCRONIZACAOBACKUP sincronizacao = Db.SINCRONIZACAOBACKUP
                    .Where(r => r.SERVICO == servico.ServiceName && r.TIPOARQUIVO == servico.FileType)
                    .FirstOrDefault();

                if (sincronizacao == null)
                {
                    novoRegistro = true;
                    sincronizacao = new SINCRONIZACAOBACKUP
                    {
                        SERVICO = servico.ServiceName,
                        TIPOARQUIVO = servico.FileType
                    };
                }

                sincronizacao.ULTIMATENTATIVAEM = agora;

                if (respostaUpload.Success)
                {
                    sincronizacao.NUMEROERROSPOSULTIMOSUCESSO = null;
                    sincronizacao.ULTIMOSUCESSOEM = agora;
                    // The path and message pass through LadoEsquerdo with 255 and 50 before
                    // storage.
                    sincronizacao.ULTIMOARQUIVOSINCRONIZADO = modelo.FilePath.LadoEsquerdo(255);
                    sincronizacao.RESULTADOULTIMATENTATIVA = respostaUpload.Message.LadoEsquerdo(50);
                }
                else
                {
                    // A null count is treated as 0, so the first failure after a success stores 1.
                    sincronizacao.NUMEROERROSPOSULTIMOSUCESSO = sincronizacao.NUMEROERROSPOSULTIMOSUCESSO.GetValueOrDefault() + 1;
                    sincronizacao.RESULTADOULTIMATENTATIVA = respostaUpload.ErrorMessage.LadoEsquerdo(50);
                }

                // A new entity is marked Added and a found one Modified, so a single SaveChanges
                // inserts or updates as needed.
                Db.Entry(sincronizacao).State = novoRegistro ? EntityState.Added : EntityState.Modified;
                Db.SaveChanges();

                resposta = new ExecutionResponse(true, ManutencaoBDServiceRes.ConfiguracoesBackupAtualizadasComSucesso);
            }
            catch (Exception ex)
            {
                // Any failure, including in SaveChanges, is returned as a failed response with the
                // innermost exception message rather than thrown.
                resposta = new ExecutionResponse(false, ManutencaoBDServiceRes.ErroAoSalvarDadosSincronizacaoBackup + " " + ex.GetInnerMostExceptionMessage());
            }

            return resposta;
        }

        /// <summary>
        /// Checks SITUACAOBACKUP for more than three errors since the last success, or for at least
        /// seven days since the last attempt. If either holds, it returns a failure response whose
        /// model lists the problems, the last backup details and every DbBackup sync row.
        /// Otherwise, or with no SITUACAOBACKUP row, it returns a default response.
        /// </summary>
        public SingleResponse<SucessoBackupViewModel> VerificarSucessoBackup(bool considerarRegras = true)
        {
            SucessoBackupViewModel modelo = new SucessoBackupViewModel();
            string mensagem = null;
            int numeroErros;

            SITUACAOBACKUP situacao = Db.SITUACAOBACKUP.FirstOrDefault();

            if (situacao == null)
            {
                return new SingleResponse<SucessoBackupViewModel>();
            }

            List<SINCRONIZACAOBACKUP> sincronizacoes = Db.SINCRONIZACAOBACKUP
                .Where(r => r.TIPOARQUIVO == TiposArquivoUpload.DbBackup)
                .ToList();

            numeroErros = situacao.NUMEROERROSPOSULTIMOSUCESSO.GetValueOrDefault();

            // A missing ULTIMATENTATIVAEM becomes DateTime.MinValue, so the gap spans centuries
            // and the seven-day rule fires with the message for no recorded attempt.
            TimeSpan tempoDesdeUltimaTentativa = DateTime.Now - situacao.ULTIMATENTATIVAEM.GetValueOrDefault();
            int diasSemExecucao = Helper.ToInt32(tempoDesdeUltimaTentativa.TotalDays);

            // Strictly greater: a count of 3 raises no warning, while 4 does.
            if (numeroErros > 3)
            {
                modelo.ErroExecucao = true;
                modelo.Mensagens.Add(string.Format(ManutencaoBDServiceRes.OcorreramErrosDesdeOUltimoBackup, numeroErros));
            }

            if (diasSemExecucao >= 7)
            {
                modelo.DiasSemExecucao = true;
                mensagem = "";

                if (situacao.ULTIMATENTATIVAEM.HasValue)
                {
                    mensagem = string.Format(ManutencaoBDServiceRes.UltimaTentativaRealizacaoBackup, situacao.ULTIMATENTATIVAEM.Value.ToStringBR());
                }
                else
                {
                    mensagem = ManutencaoBDServiceRes.NaoExisteRegistroUltimaTentativaBackup;
                }

                modelo.Mensagens.Add(mensagem);
            }

            // The detail lines are added only after at least one warning, so a healthy state
            // returns the plain default response.
            if (modelo.Mensagens.Count > 0)
            {
                modelo.Mensagens.Add(ManutencaoBDServiceRes.MsgResultadoUltimaTentativa + " " + situacao.RESULTADOULTIMATENTATIVA + ".");
                modelo.Mensagens.Add(ManutencaoBDServiceRes.MsgUltimaMensagemRetorno + " " + situacao.ULTIMAMENSAGEMRESPOSTA + ".");
                modelo.Mensagens.Add(ManutencaoBDServiceRes.MsgUltimoBackupRealizado + " " + situacao.ULTIMOARQUIVOSUCESSO + ".");
                // A null ULTIMOSUCESSOEM formats as an empty string, leaving just the label and a
                // period.
                modelo.Mensagens.Add(ManutencaoBDServiceRes.MsgDataHoraUltimoBackup + string.Format(" {0}.", situacao.ULTIMOSUCESSOEM));
                modelo.Mensagens.Add("  -- " + ManutencaoBDServiceRes.MsgSincronizacoes + "  -- ");

                if (sincronizacoes.Count == 0)
                {
                    modelo.Mensagens.Add(ManutencaoBDServiceRes.MsgNenhumaSincronizacao);
                }
                else
                {
                    foreach (SINCRONIZACAOBACKUP sincronizacao in sincronizacoes)
                    {
                        modelo.Mensagens.Add(string.Format(ManutencaoBDServiceRes.MsgUltimoArquivoSincronizado, sincronizacao.SERVICO, sincronizacao.ULTIMOARQUIVOSINCRONIZADO, sincronizacao.ULTIMOSUCESSOEM));
                    }
                }

                return new SingleResponse<SucessoBackupViewModel>(false, ManutencaoBDServiceRes.ExistemProblemasNaExecucaoBackup) { Model = modelo };
            }

            return new SingleResponse<SucessoBackupViewModel>();
        }
    }
}
