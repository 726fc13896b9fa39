/*
 * EF entity for Firebird.PROMOCAOAGENDA. It holds CODIGOPROMOCAO, DIASEMANA and a HORAINICIO to
 * HORAFIM span, with in-memory _original copies of CODIGO and CODIGOPROMOCAO.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PROMOCAOAGENDA")]
    public partial class PROMOCAOAGENDA
    {
        public PROMOCAOAGENDA()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        public Int32 CODIGOPROMOCAO { get; set; }

        [NotMapped]
        public Int32 CODIGOPROMOCAO_original { get; set; }

        public Int32 DIASEMANA { get; set; }

        /// <summary>
        /// Nothing here checks that HORAINICIO comes before HORAFIM.
        /// </summary>
        public TimeSpan HORAINICIO { get; set; }

        public TimeSpan HORAFIM { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
