/*
 * Holds the term in days and the fee percentage a card operator applies to a payment method, with
 * one row per method and operator.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Settlement term and fee of a card operator for a payment method.
    /// </summary>
    [Table("Firebird.FORMAPAGAMENTOPRAZO")]
    public class FORMAPAGAMENTOPRAZO
    {
        /// <summary>
        /// Composite key of payment method (order 0) and card operator (order 1); neither is
        /// generated by the database, so both must be set before inserting.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOFORMAPAGAMENTO { get; set; }
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short CODIGOOPERADORACARTAO { get; set; }
        /// <summary>
        /// Number of days until the operator pays out.
        /// </summary>
        public int PRAZODIAS { get; set; }
        public decimal PERCENTUALTAXA { get; set; }
        /// <summary>
        /// DATAINSERT is required; the update and delete times stay null until set.
        /// </summary>
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }

        public virtual FORMASPAGAMENTO FORMASPAGAMENTO { get; set; }
        public virtual OPERADORACARTAO OPERADORACARTAO { get; set; }
    }
}
