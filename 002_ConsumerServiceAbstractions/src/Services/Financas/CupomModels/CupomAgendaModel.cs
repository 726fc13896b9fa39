/*
 * Stores one weekly time window for a coupon, linked by CodigoCupom: an int weekday, TimeSpan
 * start and end times, and insert, update and delete timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace Consumer.ServiceAbstractions.Services.Financas.CupomModels
{
    public class CupomAgendaModel
    {
        [Key]
        public int Codigo { get; set; }
        public int CodigoCupom { get; set; }
        public int DiaSemana { get; set; }
        public TimeSpan HoraInicio { get; set; }
        public TimeSpan HoraFim { get; set; }
        public DateTime DataInsert { get; set; }
        public DateTime? DataUpdate { get; set; }
        public DateTime? DataDelete { get; set; }
    }
}
