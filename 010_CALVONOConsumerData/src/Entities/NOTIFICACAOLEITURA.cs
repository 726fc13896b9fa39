/*
 * Row with a database-generated CODIGO recording the CODIGONOTIFICACAO, CODIGOESTACAO and
 * CODIGOUSUARIO codes and an INSERIDAEM time, with a navigation back to NOTIFICACAO.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NOTIFICACAOLEITURA")]
    public class NOTIFICACAOLEITURA
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public int CODIGO { get; set; }
        public DateTime INSERIDAEM { get; set; }
        public int CODIGONOTIFICACAO { get; set; }
        public short CODIGOESTACAO { get; set; }
        public int CODIGOUSUARIO { get; set; }

        public virtual NOTIFICACAO NOTIFICACAO { get; set; }
    }
}
