/*
 * Maps a Firebird.CAMPANHACONTATO row that joins one CAMPANHA to one CONTATOS through their
 * integer codes. It holds a SALDOATUAL value and the CAMPANHAEXTRATO rows that belong to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CAMPANHACONTATO")]
    public class CAMPANHACONTATO
    {
        public CAMPANHACONTATO()
        {
            // The set starts empty, so extract rows can be added directly to a newly created
            // instance.
            this.CAMPANHAEXTRATO = new HashSet<CAMPANHAEXTRATO>();
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCAMPANHA { get; set; }
        public int CODIGOCONTATO { get; set; }
        /// <summary>
        /// This property is non-nullable, so a new instance starts at 0.
        /// </summary>
        public decimal SALDOATUAL { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }

        public virtual CAMPANHA CAMPANHA { get; set; }
        public virtual CONTATOS CONTATOS { get; set; }
        public virtual ICollection<CAMPANHAEXTRATO> CAMPANHAEXTRATO { get; set; }
    }
}
