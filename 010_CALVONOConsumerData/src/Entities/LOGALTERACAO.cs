/*
 * Maps Firebird.LOGALTERACAO rows, each describing one field change: the module, class, item code
 * and name, field name, and old and new values. The values are stored as strings of up to 250
 * characters, with the change time and an optional user linked through USUARIOS.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.LOGALTERACAO")]
    public class LOGALTERACAO
    {
        [Key]
        public int CODIGO { get; set; }
        public Nullable<int> CODIGOUSUARIO { get; set; }
        [StringLength(100)]
        public string MODULO { get; set; }
        [StringLength(100)]
        public string CLASSE { get; set; }
        public Nullable<int> CODIGOITEM { get; set; }
        [StringLength(250)]
        public string NOMEITEM { get; set; }
        [StringLength(100)]
        public string CAMPO { get; set; }
        [StringLength(250)]
        public string VALORANTIGO { get; set; }
        [StringLength(250)]
        public string VALORNOVO { get; set; }
        public Nullable<System.DateTime> DATAHORA { get; set; }
    
        public virtual USUARIOS USUARIOS { get; set; }
    }
}
