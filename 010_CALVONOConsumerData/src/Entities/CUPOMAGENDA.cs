/*
 * Maps a row of the Firebird CUPOMAGENDA table, which ties a coupon (CODIGOCUPOM and its CUPOM
 * navigation) to a weekday and a start and end time. Three read-only properties turn the stored
 * values into display values. DiaSemanaExtenso maps DIASEMANA to a Portuguese weekday name.
 * HoraInicioGridColumn and HoraFimGridColumn place the stored times on today's date.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [MetadataType(typeof(CUPOMAGENDA))]
    [Table("Firebird.CUPOMAGENDA")]
    public class CUPOMAGENDA
    {
        [NotMapped]
        public string DiaSemanaExtenso
        {
            get
            {
               // The numbering runs from Sunday at 0 to Saturday at 6, the same as
               // System.DayOfWeek. Any other value, including negatives, falls through to "Não
               // Definido".
               if (DIASEMANA == 0)
                    return "Domingo";

               if (DIASEMANA == 1)
                    return "Segunda";
               
               if (DIASEMANA == 2)
                    return "Terça";

               if (DIASEMANA == 3)
                    return "Quarta";

               if (DIASEMANA == 4)
                    return "Quinta";

               if (DIASEMANA == 5)
                    return "Sexta";
               
               if (DIASEMANA == 6)
                    return "Sábado";

               return "Não Definido";
            }
        }

        public DateTime HoraInicioGridColumn
        {
            get
            {
                // The date is read from the local clock on every call, so two reads on either side
                // of midnight give different days. Seconds are dropped: HORAINICIO 14:30:45 gives
                // today at 14:30:00. TimeSpan.Hours is only the hour component, so any whole days
                // in the span are lost.
                DateTime _data = DateTime.Now;
                return new DateTime(_data.Year, _data.Month, _data.Day, HORAINICIO.Hours, HORAINICIO.Minutes, 0);
            }
        }
        
        public DateTime HoraFimGridColumn
        {
            get
            {
                DateTime _data = DateTime.Now;
                return new DateTime(_data.Year, _data.Month, _data.Day, HORAFIM.Hours, HORAFIM.Minutes, 0);
            }
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCUPOM { get; set; }
        /// <summary>
        /// Expected to hold 0 (Sunday) through 6 (Saturday), as read by DiaSemanaExtenso.
        /// </summary>
        public int DIASEMANA { get; set; }
        public System.TimeSpan HORAINICIO { get; set; }
        public System.TimeSpan HORAFIM { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    
        public virtual CUPOM CUPOM { get; set; }
    }
}
