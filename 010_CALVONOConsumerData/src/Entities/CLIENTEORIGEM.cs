/*
 * Maps a Firebird.CLIENTEORIGEM row together with the CONTATOS rows that refer to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CLIENTEORIGEM")]
    public class CLIENTEORIGEM
    {
        public CLIENTEORIGEM()
        {
            this.CONTATOS = new HashSet<CONTATOS>();
        }

        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// The VARCHAR TypeName fixes the database type of this description of up to 200
        /// characters, rather than leaving it to the provider's default.
        /// </summary>
        [Required]
        [StringLength(200)]
        [Column(TypeName = "VARCHAR")]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// The date column type stores no time of day, so only the calendar date of DATADELETE
        /// survives a save.
        /// </summary>
        [Column(TypeName = "date")]
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        /// <summary>
        /// Code of the built-in system origin (ClienteOrigemSistema); null for origins the user created.
        /// </summary>
        public Nullable<short> CODIGOSISTEMA { get; set; }

        public virtual ICollection<CONTATOS> CONTATOS { get; set; }
    }
}
