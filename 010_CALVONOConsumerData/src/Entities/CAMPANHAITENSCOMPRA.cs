/*
 * Links a loyalty campaign to one product detail whose purchase counts towards it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Product detail whose purchase counts for a loyalty campaign.
    /// </summary>
    [Table("Firebird.CAMPANHAITENSCOMPRA")]
    public class CAMPANHAITENSCOMPRA
    {
        /// <summary>
        /// Only the campaign code is marked as key, and its value is set by the code, not generated
        /// by the database.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOCAMPANHA { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }

        /// <summary>
        /// Virtual navigations let Entity Framework load the campaign and product detail on demand.
        /// </summary>
        public virtual CAMPANHA CAMPANHA { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
    }
}
