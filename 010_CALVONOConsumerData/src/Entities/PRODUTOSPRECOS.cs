/*
 * Entity for Firebird.PRODUTOSPRECOS holding a required note and ten decimal prices, tied to one
 * PRODUTOS row.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOSPRECOS")]
    public partial class PRODUTOSPRECOS
    {
        /// <summary>
        /// This key is not generated by the database, so the caller must set it before saving.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOPRODUTO { get; set; }
        [Required]
        [StringLength(100)]
        public string OBSERVACAO { get; set; }
        /// <summary>
        /// All ten price fields are non-nullable decimals, so any price left unset is saved as 0.
        /// </summary>
        public decimal PCF { get; set; }
        public decimal PVF { get; set; }
        public decimal PCP { get; set; }
        public decimal PVP { get; set; }
        public decimal PCM { get; set; }
        public decimal PVM { get; set; }
        public decimal PCG { get; set; }
        public decimal PVG { get; set; }
        public decimal PCT { get; set; }
        public decimal PVT { get; set; }
    
        public virtual PRODUTOS PRODUTOS { get; set; }
    }
    
}
