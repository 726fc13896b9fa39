/*
 * Manages weekly schedules and their day slots through the repositories Options.Unit.Agenda and
 * Options.Unit.AgendaDia, and returns every outcome as a response object instead of letting
 * exceptions escape. Every insert, change and switch-off time comes from the database clock
 * (ObterDataHora), not the local machine. The save methods validate first, then insert when the
 * code is 0 or load the stored row and overwrite only selected fields. ValidarPeriodo combines the
 * schedule's status, its active slots and the current database time to decide whether now falls
 * inside the schedule. Unexpected errors are logged and turned into failed responses, while rule
 * failures come back with their message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.AgendaModels;
using Consumer.Services.V20.Geral.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.V20.Geral
{
    /// <summary>
    /// Weekly schedules (AGENDA) and their day slots (AGENDADIA). Nothing is deleted: a schedule or
    /// slot is switched off by setting EXCLUIDOEM and back on by clearing it.
    /// </summary>
    public class AgendaService : ServiceUnit, IAgendaService
    {
        public ListResponse<AgendaModel> Listar()
        {
            try
            {
                // No Filter is set, so switched-off schedules (EXCLUIDOEM filled) are listed too,
                // unlike in ListarChaveValor.
                var param = new EFSelectParam<AGENDA> { Order = q => q.OrderBy(r => r.NOME) };
                return new ListResponse<AgendaModel>(Options.Unit.Agenda.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                // Logger may be null; the ?. then skips logging, but the exception is still turned
                // into a failed response.
                Logger?.WriteException(ex);
                return new ListResponse<AgendaModel>(ex);
            }
        }

        /// <summary>
        /// Active schedules only, as code and name for selection lists.
        /// </summary>
        public ListResponse<KeyValuePair<short, string>> ListarChaveValor()
        {
            try
            {
                var param = new EFSelectParam<AGENDA>
                {
                    Filter = r => r.EXCLUIDOEM == null,
                    Order = q => q.OrderBy(r => r.NOME)
                };
                return new ListResponse<KeyValuePair<short, string>>(Options.Unit.Agenda.Select(param).Select(r => r.MapKV()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<KeyValuePair<short, string>>(ex);
            }
        }

        public ListResponse<AgendaModel> Pesquisar(PesquisaAgendaParam param)
        {
            return Listar();
        }

        public SingleResponse<AgendaDto> Selecionar(short codAgenda)
        {
            try
            {
                // The ?? throw turns a missing row into DBKeyNotFoundException, so the dedicated
                // catch below answers with the not-found text filled with the code and logs it as
                // a plain error, not as an exception.
                var agenda = Options.Unit.Agenda.Find(codAgenda) ?? throw new DBKeyNotFoundException(codAgenda);
                return new SingleResponse<AgendaDto>(agenda.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<AgendaDto>(false, string.Format(PadraoRes.NaoLocalizado, codAgenda));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<AgendaDto>(ex);
            }
        }

        /// <summary>
        /// A schedule needs a name not used by another schedule.
        /// </summary>
        public SingleResponse<bool> Validar(AgendaDto dto)
        {
            try
            {
                ValidarInternal(dto);
                return new SingleResponse<bool>(true);
            }
            catch (RuleValidationException ex)
            {
                // A rule failure is not logged; it comes back as a failed response carrying the
                // rule's message.
                return new SingleResponse<bool>(false, ex.Message, false);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Shared by Validar and Salvar; it reports problems only by throwing
        /// RuleValidationException. The name is trimmed before the comparison. A row with the dto's
        /// own code is excluded, so an update that keeps its name passes, while an insert (code 0)
        /// is checked against every schedule.
        /// </summary>
        private void ValidarInternal(AgendaDto dto)
        {
            if (dto == null || string.IsNullOrWhiteSpace(dto.Nome))
                throw new RuleValidationException("Informe o nome da agenda.");

            var nome = dto.Nome.Trim();
            var codigo = dto.Codigo;
            // There is no EXCLUIDOEM condition, so a switched-off schedule still blocks its name.
            // For example, saving code 3 as " Almoço " fails if any schedule other than 3 is named
            // "Almoço".
            if (Options.Unit.Agenda.Exists(new EFFilterParam<AGENDA> { Filter = r => r.NOME == nome && r.CODIGO != codigo }))
                throw new RuleValidationException($"Já existe uma agenda com o nome '{nome}'.");
        }

        /// <summary>
        /// Inserts the schedule when its code is 0, otherwise updates it; returns its code.
        /// </summary>
        public SingleResponse<short?> Salvar(AgendaDto dto)
        {
            try
            {
                // Validation runs before the trim below, but ValidarInternal trims on its own, so
                // the stored name is the one that was checked.
                ValidarInternal(dto);
                dto.Nome = dto.Nome.Trim();
                // One database timestamp serves the whole save, so the inserted and changed times
                // match the same moment.
                var agora = Options.CmdUnit.DbCmd.ObterDataHora();

                // On insert, InseridoEm is stamped and AlteradoEm cleared before mapping, and
                // Add's return value becomes the response data as the new code.
                if (dto.Codigo == 0)
                {
                    var agenda = new AGENDA();
                    dto.InseridoEm = agora;
                    dto.AlteradoEm = null;
                    dto.Map(agenda);
                    return new SingleResponse<short?>(Options.Unit.Agenda.Add(agenda));
                }

                // Only NOME and ALTERADOEM are overwritten, so INSERIDOEM and EXCLUIDOEM keep
                // their stored values and saving does not reactivate a switched-off schedule. A
                // missing code is not caught as not-found here: it falls into the general catch
                // and returns the generic save error.
                var atual = Options.Unit.Agenda.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                atual.NOME = dto.Nome;
                atual.ALTERADOEM = agora;
                Options.Unit.Agenda.Modify(atual);
                return new SingleResponse<short?>(atual.CODIGO);
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<short?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<short?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// ativo = true clears EXCLUIDOEM and false stamps it with the database time. ALTERADOEM is
        /// updated either way, so repeating the same call just restamps. An unknown code ends in
        /// the general catch as a logged failure.
        /// </summary>
        public IExecutionResponse AlterarStatus(short codAgenda, bool ativo)
        {
            try
            {
                var agenda = Options.Unit.Agenda.Find(codAgenda, true) ?? throw new DBKeyNotFoundException(codAgenda);
                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                agenda.EXCLUIDOEM = ativo ? (DateTime?)null : agora;
                agenda.ALTERADOEM = agora;
                Options.Unit.Agenda.Modify(agenda);
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Whether the current database time falls in one of the schedule's active slots for
        /// today; null when the schedule is inactive or has no active slot at all.
        /// </summary>
        public SingleResponse<bool?> ValidarPeriodo(short codAgenda)
        {
            try
            {
                var agenda = Options.Unit.Agenda.Find(codAgenda) ?? throw new DBKeyNotFoundException(codAgenda);
                // An inactive schedule answers null before any slot is read.
                if (agenda.EXCLUIDOEM != null)
                    return new SingleResponse<bool?>((bool?)null);

                // Only this schedule's active slots are loaded, for all weekdays; the match
                // against today is done in memory below.
                var dias = Options.Unit.AgendaDia.Select(new EFSelectParam<AGENDADIA>
                {
                    Filter = r => r.CODIGOAGENDA == codAgenda && r.EXCLUIDOEM == null
                }).ToList();
                // Null here tells "no active slot configured" apart from false, which means "slots
                // exist but now is outside them".
                if (dias.Count == 0)
                    return new SingleResponse<bool?>((bool?)null);

                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                // DayOfWeek numbers Sunday as 0 through Saturday as 6, so DIASEMANA must use that
                // numbering. For example, Wednesday 14:30 gives diaSemana 3 and hora 14:30.
                var diaSemana = (short)agora.DayOfWeek;
                var hora = agora.TimeOfDay;
                // Both bounds are inclusive: a slot on day 3 from 08:00 to 12:00 matches at
                // exactly 12:00:00 but not at 12:00:01. Slots never span midnight because
                // SalvarDia requires the start to come before the end.
                bool dentro = dias.Any(d => d.DIASEMANA == diaSemana && d.HORAINICIO <= hora && hora <= d.HORAFIM);
                return new SingleResponse<bool?>(dentro);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex);
            }
        }

        /// <summary>
        /// Lists every slot, switched-off ones included, ordered by weekday and then start time; an
        /// unknown schedule code yields an empty list, not an error.
        /// </summary>
        public ListResponse<AgendaDiaModel> ListarDias(short codAgenda)
        {
            try
            {
                var param = new EFSelectParam<AGENDADIA>
                {
                    Filter = r => r.CODIGOAGENDA == codAgenda,
                    Order = q => q.OrderBy(r => r.DIASEMANA).ThenBy(r => r.HORAINICIO)
                };
                return new ListResponse<AgendaDiaModel>(Options.Unit.AgendaDia.Select(param).Select(r => r.Map()).ToList());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<AgendaDiaModel>(ex);
            }
        }

        public SingleResponse<AgendaDiaDto> SelecionarDia(int codAgendaDia)
        {
            try
            {
                // The same not-found pattern as Selecionar, keyed by the slot code.
                var dia = Options.Unit.AgendaDia.Find(codAgendaDia) ?? throw new DBKeyNotFoundException(codAgendaDia);
                return new SingleResponse<AgendaDiaDto>(dia.MapDto());
            }
            catch (DBKeyNotFoundException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<AgendaDiaDto>(false, string.Format(PadraoRes.NaoLocalizado, codAgendaDia));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<AgendaDiaDto>(ex);
            }
        }

        /// <summary>
        /// Inserts the slot when its code is 0, otherwise updates it; the start must come before
        /// the end and the schedule must exist. Returns the slot's code.
        /// </summary>
        public SingleResponse<int?> SalvarDia(AgendaDiaDto dto)
        {
            try
            {
                if (dto == null)
                    throw new RuleValidationException("Informe o período.");
                // Equal times are rejected as well, so a 10:00–10:00 slot fails, which keeps every
                // stored slot non-empty.
                if (dto.HoraInicio >= dto.HoraFim)
                    throw new RuleValidationException("A hora de início deve ser anterior à hora de término.");
                // The schedule only has to exist, not be active. If it is missing,
                // DBKeyNotFoundException falls into the general catch and returns the generic save
                // error.
                if (Options.Unit.Agenda.Find(dto.CodigoAgenda) == null)
                    throw new DBKeyNotFoundException(dto.CodigoAgenda);

                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                // The insert path mirrors Salvar: the insert time is stamped, the change time
                // cleared, and the new code is returned from Add.
                if (dto.Codigo == 0)
                {
                    var dia = new AGENDADIA();
                    dto.InseridoEm = agora;
                    dto.AlteradoEm = null;
                    dto.Map(dia);
                    return new SingleResponse<int?>(Options.Unit.AgendaDia.Add(dia));
                }

                // The update rewrites only the weekday, times and change time. CODIGOAGENDA is
                // left as stored, so a slot stays with its schedule even though dto.CodigoAgenda
                // was checked above.
                var atual = Options.Unit.AgendaDia.Find(dto.Codigo, true) ?? throw new DBKeyNotFoundException(dto.Codigo);
                atual.DIASEMANA = (short)dto.DiaSemana;
                atual.HORAINICIO = dto.HoraInicio;
                atual.HORAFIM = dto.HoraFim;
                atual.ALTERADOEM = agora;
                Options.Unit.AgendaDia.Modify(atual);
                return new SingleResponse<int?>(atual.CODIGO);
            }
            catch (RuleValidationException ex)
            {
                return new SingleResponse<int?>(false, ex.Message);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex, PadraoRes.ErroAoSalvar);
            }
        }

        /// <summary>
        /// The same switch as AlterarStatus, applied to one slot; the schedule's own status is
        /// untouched.
        /// </summary>
        public IExecutionResponse AlterarStatusDia(int codAgendaDia, bool ativo)
        {
            try
            {
                var dia = Options.Unit.AgendaDia.Find(codAgendaDia, true) ?? throw new DBKeyNotFoundException(codAgendaDia);
                var agora = Options.CmdUnit.DbCmd.ObterDataHora();
                dia.EXCLUIDOEM = ativo ? (DateTime?)null : agora;
                dia.ALTERADOEM = agora;
                Options.Unit.AgendaDia.Modify(dia);
                return new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
    }
}
