using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Product that may be chosen inside a combo group. Services look an option up by the pair
    /// CODIGOCOMBOITEM and CODIGOPRODUTODETALHE, and by CODIGO when it was just added.
    /// </summary>
    [Table("Firebird.COMBOITEMOPCAO")]
    public class COMBOITEMOPCAO
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCOMBOITEM { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        public decimal QUANTIDADE { get; set; }
        public decimal PRECONOCOMBO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the option was last sent to the online catalogue; null while still pending.
        /// </summary>
        public Nullable<System.DateTime> ULTIMOENVIOEM { get; set; }

        public virtual COMBOITEM COMBOITEM { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
    }
}
