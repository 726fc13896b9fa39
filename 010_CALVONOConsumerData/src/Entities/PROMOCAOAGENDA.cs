/*
 * Maps a PROMOCAOAGENDA row, which gives a promotion a weekday with a start and end time. It adds
 * a weekday name and two values that place those times on today's date for a grid.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [MetadataType(typeof(PROMOCAOAGENDA))]
    [Table("Firebird.PROMOCAOAGENDA")]
    public class PROMOCAOAGENDA
    {
        [NotMapped]
        public string DiaSemanaExtenso
        {
            get
            {
                // Numbering runs from 0 for Sunday to 6 for Saturday, and any other value yields
                // Não Definido.
                if (DIASEMANA == 0)
                {
                    return "Domingo";
                }
                if (DIASEMANA == 1)
                {
                    return "Segunda";
                }
                if (DIASEMANA == 2)
                {
                    return "Terça";
                }
                if (DIASEMANA == 3)
                {
                    return "Quarta";
                }
                if (DIASEMANA == 4)
                {
                    return "Quinta";
                }
                if (DIASEMANA == 5)
                {
                    return "Sexta";
                }
                if (DIASEMANA == 6)
                {
                    return "Sábado";
                }
                return "Não Definido";
            }
        }

        public DateTime HoraInicioGridColumn
        {
            get
            {
                var today = DateTime.Now;
                // Combines today's local date with the stored hours and minutes and drops the
                // seconds, so 18:30:45 becomes today at 18:30:00. Hours is the part below a whole
                // day, so a 26-hour span shows as 02:00, and a negative span throws.
                return new DateTime(today.Year, today.Month, today.Day, HORAINICIO.Hours, HORAINICIO.Minutes, 0);
            }
        }

        public DateTime HoraFimGridColumn
        {
            get
            {
                var today = DateTime.Now;
                // Built separately from the start, so a window ending past midnight, such as 22:00
                // to 01:00, gives an end earlier than its start on the same date.
                return new DateTime(today.Year, today.Month, today.Day, HORAFIM.Hours, HORAFIM.Minutes, 0);
            }
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPROMOCAO { get; set; }
        public int DIASEMANA { get; set; }
        public TimeSpan HORAINICIO { get; set; }
        public TimeSpan HORAFIM { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }

        public virtual PROMOCAO PROMOCAO { get; set; }

    }
}
