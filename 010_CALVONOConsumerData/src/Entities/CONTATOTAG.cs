/*
 * Maps a link row between a contact and a tag to the table named Firebird.CONTATOTAG, with
 * navigation properties to the related CONTATOS and TAG rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CONTATOTAG")]
    public class CONTATOTAG
    {
        /// <summary>
        /// Composite key with CODIGOCONTATO first and CODIGOTAG second; the database generates
        /// neither, so callers must set both before saving.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOCONTATO { get; set; }
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOTAG { get; set; }

        public virtual CONTATOS CONTATO { get; set; }
        public virtual TAG TAG { get; set; }
    }
}
