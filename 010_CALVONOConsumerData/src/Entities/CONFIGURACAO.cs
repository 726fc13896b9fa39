/*
 * Maps a Firebird.CONFIGURACAO row holding one named parameter with its description, string value,
 * type and group, plus insert, update and delete timestamps. MetadataType lets a separate class
 * add attributes for code that reads it.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.CONFIGURACAO")]
    [MetadataType(typeof(CALVONO.Consumer.Data.Entities.ConfiguracaoMetadata))]
    public partial class CONFIGURACAO
    {
        /// <summary>
        /// With DatabaseGenerated None the caller supplies PARAMETRO, so inserting a name that is
        /// already stored collides on the key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [StringLength(50)]
        public string PARAMETRO { get; set; }

        [Required]
        [StringLength(255)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// MinimumLength 0 lets VALOR be empty, and null also passes because VALOR is not Required.
        /// </summary>
        [StringLength(800,MinimumLength=0)]
        public string VALOR { get; set; }

        [Required]
        [StringLength(20)]
        public string TIPO { get; set; }

        [Required]
        [StringLength(20)]
        public string GRUPO { get; set; }

        public System.DateTime DATAINSERT { get; set; }

        public Nullable<System.DateTime> DATAUPDATE { get; set; }

        public Nullable<System.DateTime> DATADELETE { get; set; }
    }
}
