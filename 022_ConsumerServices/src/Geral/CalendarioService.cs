/*
 * Decides whether a date and an hour fall inside allowed windows. A date passes only when neither
 * it nor the following day is a holiday, the following day is a weekday, and its own weekday lies
 * in an inclusive range.
 */
using System;
using CALVONO.Common;

namespace Consumer.Services.Geral
{
    public class CalendarioService
    {
        public bool VerificarDataPropricia(DateTime data, DayOfWeek diaInicial, DayOfWeek diaFinal)
        {
            if (Helper.IsHoliday(data))
            {
                return false;
            }

            // Holds the following day; a Friday input gives Saturday here and is rejected by the
            // weekend test below.
            DateTime dataAnterior = data.AddDays(1);

            if (Helper.IsHoliday(dataAnterior))
            {
                return false;
            }

            if (dataAnterior.DayOfWeek == DayOfWeek.Saturday || dataAnterior.DayOfWeek == DayOfWeek.Sunday)
            {
                return false;
            }

            // DayOfWeek runs from Sunday (0) to Saturday (6). A range such as Monday..Friday
            // works, but a wrapping range such as Friday..Monday matches no day.
            if (data.DayOfWeek >= diaInicial && data.DayOfWeek <= diaFinal)
            {
                return true;
            }

            return false;
        }
        
        public bool VerificarHoraPropricia(DateTime data, int horaInicial, int horaFinal)
        {
            // Both bounds are inclusive whole hours: with 8..17, 17:59 passes and 18:00 fails.
            if (data.Hour >= horaInicial && data.Hour <= horaFinal)
            {
                return true;
            }

            return false;
        }
    }
}
