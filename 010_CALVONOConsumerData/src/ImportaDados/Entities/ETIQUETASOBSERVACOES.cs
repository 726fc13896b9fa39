/*
 * EF link entity for Firebird.ETIQUETASOBSERVACOES, keyed by the pair CODIGOETIQUETA and
 * CODIGOOBSERVACAO. The Column orders fix that key order, so Find takes CODIGOETIQUETA first, and
 * both values must be set before an insert.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.ETIQUETASOBSERVACOES")]
    public partial class ETIQUETASOBSERVACOES
    {
        [Key]
        [Column(Order = 0)]
        public Int32 CODIGOETIQUETA { get; set; }

        [NotMapped]
        public Int32 CODIGOETIQUETA_original { get; set; }

        [Key]
        [Column(Order = 1)]
        public Int32 CODIGOOBSERVACAO { get; set; }

        [NotMapped]
        public Int32 CODIGOOBSERVACAO_original { get; set; }
    }
}
