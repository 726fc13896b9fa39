/*
 * Entity for Firebird.PRODUTOFICHA linking two PRODUTODETALHE rows by their codes, with an
 * optional quantity and an optional promotional price.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOFICHA")]
    public partial class PRODUTOFICHA
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        public int CODIGOPRODUTODETALHEITEM { get; set; }
        public Nullable<decimal> QUANTIDADE { get; set; }
        public Nullable<decimal> PRECOPROMO { get; set; }
    
        /// <summary>
        /// Both references have the type PRODUTODETALHE, and no ForeignKey attribute here ties
        /// either one to CODIGOPRODUTODETALHE or CODIGOPRODUTODETALHEITEM.
        /// </summary>
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHEITEM { get; set; }
    }
    
}
