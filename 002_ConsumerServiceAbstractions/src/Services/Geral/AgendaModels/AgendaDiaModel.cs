/*
 * Mirrors AgendaDiaDto member for member, same names and types, so values can be copied between
 * the two by name.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Geral.AgendaModels
{
    public class AgendaDiaModel
    {
        public DateTime? AlteradoEm { get; set; }
        public int Codigo { get; set; }
        public short CodigoAgenda { get; set; }
        public DayOfWeek DiaSemana { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        public TimeSpan HoraFim { get; set; }
        public TimeSpan HoraInicio { get; set; }
        public DateTime InseridoEm { get; set; }
    }
}
