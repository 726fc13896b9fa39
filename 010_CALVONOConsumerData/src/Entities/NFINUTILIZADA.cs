/*
 * Maps the Firebird.NFINUTILIZADA table. Each row records a SERIE with a NUMEROINICIAL to
 * NUMEROFINAL range, a required justification of up to 255 characters and an optional protocol.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities {
    [Table( "Firebird.NFINUTILIZADA" )]
    public partial class NFINUTILIZADA {

        [Key]
        public long CODIGO { get; set; }

        public DateTime DATAHORALOCAL { get; set; }

        public int SERIE { get; set; }

        public int NUMEROINICIAL { get; set; }

        public int NUMEROFINAL { get; set; }

        [Required]
        [StringLength(255)]
        public string JUSTIFICATIVA { get; set; }

        public long? PROTOCOLO { get; set; }

    }

}
