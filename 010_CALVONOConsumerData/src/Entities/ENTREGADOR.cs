using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Delivery-app data of a collaborator contact; CODIGO is the contact's code.
    /// </summary>
    [Table("Firebird.ENTREGADOR")]
    public class ENTREGADOR
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGO { get; set; }
        /// <summary>
        /// Identifier of the courier in the delivery app.
        /// </summary>
        [StringLength(36)]
        public string IDENTIFICADORAPP { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }
    }
}
