/*
 * Row keyed by a short CODIGO that ties an ESTACAO row, through CODIGOESTACAO, to a document
 * model, a SERIE and an int NUMERO.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFSERIE")]
    public class NFSERIE
    {
        [Key]
        public short CODIGO { get; set; }
        public short CODIGOESTACAO { get; set; }
        /// <summary>
        /// All three are non-nullable and hold 0 when never set.
        /// </summary>
        public short MODELODOCUMENTOFISCAL { get; set; }
        public short SERIE { get; set; }
        public int NUMERO { get; set; }

        public virtual ESTACAO ESTACAO { get; set; }
    }
}
