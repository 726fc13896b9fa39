/*
 * Maps the CONTATOCONSOLIDADO table in schema Firebird to a flat entity recording two contact
 * codes, the creation time, two optional user codes and a note. It has no navigation properties,
 * so the contacts are reached only through their codes.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.CONTATOCONSOLIDADO")]
    public partial class CONTATOCONSOLIDADO
    {
        /// <summary>
        /// With Identity, the database assigns CODIGO on insert, and a value set before saving is
        /// not written.
        /// </summary>
        [Key]
        [Column("CODIGO")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CODIGO { get; set; }

        [Required]
        [Column("CRIADOEM")]
        public DateTime CRIADOEM { get; set; }

        [Required]
        [Column("CODIGOCONTATOPRINCIPAL")]
        public int CODIGOCONTATOPRINCIPAL { get; set; }

        [Required]
        [Column("CODIGOCONTATOSECUNDARIO")]
        public int CODIGOCONTATOSECUNDARIO { get; set; }

        [Column("CODIGOUSUARIOLOGADO")]
        public int? CODIGOUSUARIOLOGADO { get; set; }

        [Column("CODIGOUSUARIOAUTORIZOU")]
        public int? CODIGOUSUARIOAUTORIZOU { get; set; }

        [Column("OBSERVACAO")]
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
    }
}
