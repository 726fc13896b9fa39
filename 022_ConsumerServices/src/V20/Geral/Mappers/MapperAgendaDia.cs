/*
 * Converts AGENDADIA rows to AgendaDiaModel or AgendaDiaDto and copies an AgendaDiaDto back onto a
 * row. The weekday is stored as a short and exposed as DayOfWeek, and every other field is copied
 * unchanged in both directions.
 */
using Consumer.ServiceAbstractions.Services.Geral.AgendaModels;
using CALVONO.Consumer.Data.Entities;
using System;

namespace Consumer.Services.V20.Geral.Mappers
{
    public static class MapperAgendaDia
    {
        public static AgendaDiaModel Map(this AGENDADIA source)
        {
            // DIASEMANA is cast straight to DayOfWeek, where 0 is Sunday: a stored 1 becomes
            // Monday, and a value outside 0–6 becomes an undefined enum value with no error.
            var dest = new AgendaDiaModel()
            {
                Codigo = source.CODIGO,
                CodigoAgenda = source.CODIGOAGENDA,
                DiaSemana = (DayOfWeek)source.DIASEMANA,
                HoraInicio = source.HORAINICIO,
                HoraFim = source.HORAFIM,
                InseridoEm = source.INSERIDOEM,
                AlteradoEm = source.ALTERADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };

            return dest;
        }

        public static AgendaDiaDto MapDto(this AGENDADIA source)
        {
            var dest = new AgendaDiaDto()
            {
                Codigo = source.CODIGO,
                CodigoAgenda = source.CODIGOAGENDA,
                DiaSemana = (DayOfWeek)source.DIASEMANA,
                HoraInicio = source.HORAINICIO,
                HoraFim = source.HORAFIM,
                InseridoEm = source.INSERIDOEM,
                AlteradoEm = source.ALTERADOEM,
                ExcluidoEm = source.EXCLUIDOEM,
            };

            return dest;
        }

        public static void Map(this AgendaDiaDto source, AGENDADIA dest)
        {
            dest.CODIGO = source.Codigo;
            dest.CODIGOAGENDA = source.CodigoAgenda;
            // The reverse cast stores the enum's number, so Saturday is written as 6.
            dest.DIASEMANA = (short)source.DiaSemana;
            dest.HORAINICIO = source.HoraInicio;
            dest.HORAFIM = source.HoraFim;
            dest.INSERIDOEM = source.InseridoEm;
            dest.ALTERADOEM = source.AlteradoEm;
            dest.EXCLUIDOEM = source.ExcluidoEm;
        }
    }
}
