using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Change waiting to be sent to the online catalogue: the table and row it came from
    /// (TABELA, CODIGOORIGEM, GUID), the operation and the changed values as JSON. Rows are tried
    /// again until NUMEROTENTATIVA reaches the limit; EXPIRAEM postpones the next try.
    /// </summary>
    [Table("Firebird.FILASINCRONIZACAO")]
    public class FILASINCRONIZACAO
    {
        [Key]
        public int CODIGO { get; set; }
        [StringLength(50)]
        public string TABELA { get; set; }
        public int CODIGOORIGEM { get; set; }
        [StringLength(36)]
        public string GUID { get; set; }
        [StringLength(20)]
        public string OPERACAO { get; set; }
        public string DADOSALTERACAO { get; set; }
        public DateTime CRIADOEM { get; set; }
        public int NUMEROTENTATIVA { get; set; }
        public Nullable<DateTime> EXPIRAEM { get; set; }
    }
}
