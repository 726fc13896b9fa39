/*
 * Link entity for Firebird.PRODUTOCOMPLEMENTOETIQUETA that pairs one PRODUTOS row with one
 * ETIQUETAS row through CODIGOPRODUTO and CODIGOETIQUETA, under its own int key.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOCOMPLEMENTOETIQUETA")]
    public partial class PRODUTOCOMPLEMENTOETIQUETA
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTO { get; set; }
        public int CODIGOETIQUETA { get; set; }
    
        public virtual ETIQUETAS ETIQUETAS { get; set; }
        public virtual PRODUTOS PRODUTOS { get; set; }
    }
    
}
