/*
 * Maps Firebird.LOG rows that record an operation. Each row holds a required reason of up to 300
 * characters, its time, two required user codes, and optional order and order-item codes. Each
 * code has a navigation property, and two separate USUARIOS navigations cover the two users.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.LOG")]
    public class LOG
    {
        [Key]
        public int CODIGO { get; set; }
        public Nullable<int> CODIGOPEDIDO { get; set; }
        public Nullable<int> CODIGOITEMPEDIDO { get; set; }
        public int CODIGOUSUARIOLOGIN { get; set; }
        public int CODIGOUSUARIOADMIN { get; set; }
        [Required]
        [StringLength(300)]
        public string MOTIVO { get; set; }
        public Nullable<System.DateTime> DATAHORAOPERACAO { get; set; }
    
        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual USUARIOS USUARIOS { get; set; }
        public virtual USUARIOS USUARIOS1 { get; set; }
    }
}
