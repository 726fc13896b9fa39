/*
 * Maps a Firebird.CONNECTLOG row: a typed note with an optional timestamp and an optional user
 * code, with USUARIOS as the user navigation.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.CONNECTLOG")]
    public partial class CONNECTLOG
    {
        [Key]
        public int CODIGO
        { get; set; }
        
        /// <summary>
        /// Nullable, so a log entry need not carry a user code.
        /// </summary>
        public Nullable<int> CODIGOUSUARIO
        { get; set; }

        [StringLength(100)]
        public string TIPO { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public System.DateTime? DATAHORA 
        { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual USUARIOS USUARIOS { get; set; }
    }
}
