/*
 * Maps a Firebird.PEDIDOIMPRESSAO row for one order code. Three Int16 codes line up with the Int16
 * keys of TIPOIMPRESSAO, ORIGEMIMPRESSAO and SITUACAOIMPRESSAO, and each is reachable through its
 * navigation property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.PEDIDOIMPRESSAO")]
    public class PEDIDOIMPRESSAO
    {
        /// <summary>
        /// The constructor sets nothing up: the class has no collections, only single references,
        /// and those start null.
        /// </summary>
        public PEDIDOIMPRESSAO()
        { }

        [Key]
        public int CODIGO { get; set; }
        public DateTime INSERIDOEM { get; set; }
        public int CODIGOPEDIDO { get; set; }
        public Nullable<int> CODIGOCONTATOLOGADO { get; set; }
        public Int16 CODIGOTIPOIMPRESSAO { get; set; }
        public Int16 CODIGOORIGEMIMPRESSAO { get; set; }
        public Int16 CODIGOSITUACAOIMPRESSAO { get; set; }
        public Nullable<int> SEQUENCIA { get; set; }
        /// <summary>
        /// Both timestamps are nullable and stay null until they are set.
        /// </summary>
        public Nullable<DateTime> AUTORIZADOEM { get; set; }
        public Nullable<DateTime> PROCESSADOEM { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public virtual TIPOIMPRESSAO TIPOIMPRESSAO { get; set; }
        public virtual ORIGEMIMPRESSAO ORIGEMIMPRESSAO { get; set; }
        public virtual SITUACAOIMPRESSAO SITUACAOIMPRESSAO { get; set; }
    }
}
