/*
 * Maps a PEDIDOCARDAPIO row holding a password, an optional rating, a comment, audit dates and a
 * link to its PEDIDOS row. PedidoCardapioMetadata, attached by MetadataType, adds the rating range
 * and the display labels.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [MetadataType(typeof(PedidoCardapioMetadata))]
    [Table("Firebird.PEDIDOCARDAPIO")]
    public class PEDIDOCARDAPIO
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOPEDIDO { get; set; }
        [StringLength(20)]
        public string SENHA { get; set; }
        public Nullable<int> NOTA { get; set; }
        [StringLength(500)]
        public string COMENTARIO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
    
        public virtual PEDIDOS PEDIDOS { get; set; }
    }

    public class PedidoCardapioMetadata
    {
        [Display(Name = "Nota de atendimento")]
        [Range(1, 5)]
        public int NOTA { get; set; }

        [Display(Name = "Deixe seu comentário...")]
        [DataType(DataType.MultilineText)]
        public string COMENTARIO { get; set; }
    }
}
