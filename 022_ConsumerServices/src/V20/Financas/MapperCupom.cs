/*
 * Converts coupon and coupon-schedule entities to and from their models, and builds a display
 * model for a schedule entry. The plain mappings hand the work to the MapObject and
 * CopyPropertiesTo extensions. MapExibicao maps first and then overwrites the weekday text and the
 * two grid time columns with values computed by the private helpers.
 */
using System;

using Consumer.ServiceAbstractions.Services.Financas.CupomModels;

using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Financas
{
    public static class MapperCupom
    {
        public static CupomModel Map(this CUPOM source)
        {
            return source.MapObject<CupomModel>();
        }

        public static void Map(this CupomModel source, CUPOM dest)
        {
            source.CopyPropertiesTo(dest);
        }

        public static CupomAgendaModel Map(this CUPOMAGENDA source)
        {
            return source.MapObject<CupomAgendaModel>();
        }

        public static void Map(this CupomAgendaModel source, CUPOMAGENDA dest)
        {
            source.CopyPropertiesTo(dest);
        }

        /// <summary>
        /// DIASEMANA counts from 0 for Sunday to 6 for Saturday, the same order as
        /// System.DayOfWeek; any other value, such as 7, yields "Não Definido".
        /// </summary>
        private static string ObterDiaextenso(CUPOMAGENDA agenda)
        {
            if (agenda.DIASEMANA == 0)
                return "Domingo";

            if (agenda.DIASEMANA == 1)
                return "Segunda";

            if (agenda.DIASEMANA == 2)
                return "Terça";

            if (agenda.DIASEMANA == 3)
                return "Quarta";

            if (agenda.DIASEMANA == 4)
                return "Quinta";

            if (agenda.DIASEMANA == 5)
                return "Sexta";

            if (agenda.DIASEMANA == 6)
                return "Sábado";

            return "Não Definido";
        }

        /// <summary>
        /// Puts the hours and minutes of ts on today's local date with seconds zeroed, e.g.
        /// 08:30:45 becomes today at 08:30:00; a days part is dropped, and a negative span makes
        /// the DateTime constructor throw.
        /// </summary>
        private static DateTime FormatarDataHora(TimeSpan ts)
        {
            var dt = DateTime.Now;

            return new DateTime(dt.Year, dt.Month, dt.Day, ts.Hours, ts.Minutes, 0);
        }

        public static CupomAgendaExibicaoModel MapExibicao(this CUPOMAGENDA source)
        {
            var model = source.MapObject<CupomAgendaExibicaoModel>();
            model.DiaSemanaExtenso = ObterDiaextenso(source);
            model.HoraInicioGridColumn = FormatarDataHora(source.HORAINICIO);
            model.HoraFimGridColumn = FormatarDataHora(source.HORAFIM);

            return model;
        }
    }
}
