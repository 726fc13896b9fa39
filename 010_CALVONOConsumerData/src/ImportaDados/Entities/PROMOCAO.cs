/*
 * EF entity for Firebird.PROMOCAO, with an in-memory CODIGO_original. NOME is optional but capped
 * at 255 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PROMOCAO")]
    public partial class PROMOCAO
    {
        public PROMOCAO()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [StringLength(255)]
        public String NOME { get; set; }

        /// <summary>
        /// The five Boolean columns from DESKTOP through TOTEM are false on a new object until set.
        /// </summary>
        public Boolean DESKTOP { get; set; }

        public Boolean COMANDAMOBILE { get; set; }

        public Boolean CARDAPIODIGITAL { get; set; }

        public Boolean MELDANIA { get; set; }

        public Boolean TOTEM { get; set; }

        /// <summary>
        /// STATUS is free text of up to 20 characters. Nothing here restricts its values.
        /// </summary>
        [StringLength(20)]
        public String STATUS { get; set; }

        public DateTime? DATADELETE { get; set; }
    }
}
