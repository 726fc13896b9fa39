/*
 * Maps a Firebird.GRUPOENTREGA row with insert, update and delete timestamps and the
 * PEDIDOGRUPOENTREGA rows that belong to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.GRUPOENTREGA")]
    public class GRUPOENTREGA
    {
        public GRUPOENTREGA()
        {
            this.PEDIDOGRUPOENTREGA = new HashSet<PEDIDOGRUPOENTREGA>();
        }

        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// This code is nullable, so a group can exist with no USUARIOS row attached.
        /// </summary>
        public Nullable<int> CODIGOUSUARIO { get; set; }
        /// <summary>
        /// This property is non-nullable, so if it is never assigned it stays DateTime.MinValue.
        /// </summary>
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }
        public virtual ICollection<PEDIDOGRUPOENTREGA> PEDIDOGRUPOENTREGA { get; set; }
    }
}
