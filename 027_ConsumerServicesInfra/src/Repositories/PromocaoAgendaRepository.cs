using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for the weekly schedule of promotions (PROMOCAOAGENDA): one row per promotion and
    /// weekday with its time window. A row counts while it and its promotion are not deleted.
    /// </summary>
    public class PromocaoAgendaRepository : EFCrudRepository<PROMOCAOAGENDA, int, ConsumerContext>, IPromocaoAgendaRepository
    {
        public PromocaoAgendaRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PROMOCAOAGENDA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The promotion's schedule, tracked, by weekday and start.</summary>
        public IEnumerable<PROMOCAOAGENDA> Listar(int codPromocao)
        {
            return Db.PROMOCAOAGENDA
                .Where(r => r.CODIGOPROMOCAO == codPromocao && r.DATADELETE == null)
                .OrderBy(r => r.DIASEMANA).ThenBy(r => r.HORAINICIO)
                .ToList();
        }

        public PROMOCAOAGENDA SelecionarPorDia(int codPromocao, int diaSemana)
        {
            return Db.PROMOCAOAGENDA.FirstOrDefault(r => r.CODIGOPROMOCAO == codPromocao && r.DIASEMANA == diaSemana && r.DATADELETE == null);
        }

        /// <summary>
        /// The other active promotions scheduled on the weekday with a window that overlaps
        /// [horaInicial, horaFinal]; windows that only touch at an end do not conflict.
        /// </summary>
        public IEnumerable<int> SelecionarConflitos(int codPromocao, int diaSemana, TimeSpan horaInicial, TimeSpan horaFinal)
        {
            return Db.PROMOCAOAGENDA
                .Where(r => r.CODIGOPROMOCAO != codPromocao && r.DIASEMANA == diaSemana && r.DATADELETE == null
                    && r.PROMOCAO.DATADELETE == null
                    && r.HORAINICIO < horaFinal && r.HORAFIM > horaInicial)
                .Select(r => r.CODIGOPROMOCAO)
                .Distinct()
                .OrderBy(r => r)
                .ToList();
        }
    }
}
