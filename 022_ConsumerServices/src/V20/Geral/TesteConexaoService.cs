/*
 * Exercises the database by counting FILAMENSAGEM rows inserted on each of a given number of days,
 * starting today and stepping back one day at a time. Contar creates its own unit with
 * UnitUtils.Create for each count and disconnects it in finally, so counts do not share a unit.
 * SimularAsync depends on this when it runs counts in parallel. Success yields a plain
 * ExecutionResponse with no counts in it. Errors come back as a ListResponse<MensagemInfo>
 * carrying the exception or the ResponseException's response.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using System.Data;
using System.Data.Entity.Core;
using System.Linq;
using System.Threading.Tasks;

namespace Consumer.Services.V20.Geral
{
    public class TesteConexaoService : ServiceUnit, ITesteConexaoService
    {
        private int Contar(CALVONO.Common.Intervalo<System.DateTime> intervalo)
        {
            // Both ends of the interval are inclusive.
            var param = new EFSelectParam<CALVONO.Consumer.Data.Entities.FILAMENSAGEM>
            {
                Filter = r => r.INSERIDAEM >= intervalo.Inicio && r.INSERIDAEM <= intervalo.Termino,
                Order = r => r.OrderBy(s => s.INSERIDAEM)
            };

            // Declared outside the try so finally can reach it; the null-conditional call covers a
            // Create that throws before assignment.
            IUnitOptions unit = null;

            try
            {
                unit = UnitUtils.Create(Logger, Options.DbSettings);

                return unit.Unit.FilaMensagem.Select(param).Count();
            }
            finally
            {
                unit?.Disconnect();
            }
        }

        /// <summary>
        /// Steps back one day. On the earliest representable day, AddDays(-1) throws
        /// ArgumentOutOfRangeException, and today is returned instead, so the loop wraps around
        /// rather than failing.
        /// </summary>
        private System.DateTime SubtractDate(System.DateTime data)
        {
            try
            {
                return data.AddDays(-1);
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                Logger?.WriteException(ex);

                return System.DateTime.Today;
            }
        }

        public IExecutionResponse Simular(int quantidade)
        {
            IExecutionResponse response;

            CALVONO.Common.Intervalo<System.DateTime> intervalo;

            var data = System.DateTime.Today;

            try
            {
                // Example: quantidade 3 counts today, yesterday and the day before. A quantidade
                // of zero or less runs no counts and still returns success.
                for (int c = 0; c < quantidade; c++)
                {
                    // The interval is built before the step back, so the first pass covers today.
                    intervalo = new CALVONO.Common.Intervalo<System.DateTime>
                    {
                        Inicio = data.RetornarPrimeiroMinutoDoDia(),
                        Termino = data.RetornarUltimoMinutoDoDia()
                    };

                    data = SubtractDate(data);

                    // The count is not kept; only whether the query completes matters here.
                    Contar(intervalo);
                }

                response = new ExecutionResponse();
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);

                response = rex.Response.ToListResponse<MensagemInfo>();
            }
            catch (EntityCommandExecutionException eex)
            {
                Logger?.WriteException(eex);

                response = new ListResponse<MensagemInfo>(eex);
            }
            catch (DataException dex)
            {
                Logger?.WriteException(dex);

                response = new ListResponse<MensagemInfo>(dex);
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);

                response = new ListResponse<MensagemInfo>(ex);
            }

            return response;
        }

        public async Task<IExecutionResponse> SimularAsync(int quantidade)
        {
            IExecutionResponse response;

            var data = System.DateTime.Today;

            int contagem = 0;

            try
            {
                var tarefas = new System.Collections.Generic.List<Task<int>>();

                for (int c = 0; c < quantidade; c++)
                {
                    // Declared inside the loop so each lambda captures its own interval; the tasks
                    // may run after later passes have changed an outer variable.
                    var intervalo = new CALVONO.Common.Intervalo<System.DateTime>
                    {
                        Inicio = data.RetornarPrimeiroMinutoDoDia(),
                        Termino = data.RetornarUltimoMinutoDoDia()
                    };

                    data = SubtractDate(data);

                    // Each Task.Run calls Contar on the thread pool with its own unit, so up to
                    // quantidade counts run at once.
                    tarefas.Add(Task.Run(() => Contar(intervalo)));
                }

                // If any count throws, await rethrows one of the exceptions after all tasks
                // finish, and it lands in the catches below.
                foreach (var tarefa in await Task.WhenAll(tarefas))
                {
                    contagem += tarefa;
                }

                response = new ExecutionResponse();
            }
            catch (ResponseException rex)
            {
                Logger?.WriteResponse(rex.Response);

                response = rex.Response.ToListResponse<MensagemInfo>();
            }
            catch (EntityCommandExecutionException eex)
            {
                Logger?.WriteException(eex);

                response = new ListResponse<MensagemInfo>(eex);
            }
            catch (DataException dex)
            {
                Logger?.WriteException(dex);

                response = new ListResponse<MensagemInfo>(dex);
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);

                response = new ListResponse<MensagemInfo>(ex);
            }

            return response;
        }
    }
}
