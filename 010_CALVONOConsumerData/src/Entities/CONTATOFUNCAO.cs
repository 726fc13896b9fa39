using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Role held by a contact (collaborator), one row per contact and role.
    /// </summary>
    [Table("Firebird.CONTATOFUNCAO")]
    public class CONTATOFUNCAO
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOCONTATO { get; set; }
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOFUNCAO { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }
        public virtual FUNCAO FUNCAO { get; set; }
    }
}
