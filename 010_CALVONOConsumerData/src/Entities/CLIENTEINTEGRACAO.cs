/*
 * Entity mapped by data annotations to the table named in its Table attribute. It ties one
 * contact, through CODIGOCONTATO and the CONTATOS navigation, to a CODIGOINTEGRACAO of up to 255
 * characters and an ORIGEM of up to 80.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CLIENTEINTEGRACAO")]
    public class CLIENTEINTEGRACAO
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCONTATO { get; set; }

        [StringLength(255)]
        public string CODIGOINTEGRACAO { get; set; }

        [StringLength(80)]
        public string ORIGEM { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }
    }
}
