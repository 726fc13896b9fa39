/*
 * Maps the Firebird.NFCE table to an entity keyed by a long CODIGO. It holds numbering fields, a
 * required 44-character CHAVEACESSO, cancellation data, money totals and navigation properties to
 * related rows. The constructor starts EVENTONFCE and SOLICNFINFO as empty HashSets, so a new,
 * unsaved instance can be enumerated or filled without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities {

    [Table( "Firebird.NFCE" )]
    public partial class NFCE {

        public NFCE() {
            this.EVENTONFCE = new HashSet<EVENTONFCE>();
            this.SOLICNFINFO = new HashSet<SOLICNFINFO>();
        }

        [Key]
        public long CODIGO { get; set; }

        public int PEDIDO { get; set; }

        public int CODIGONUMERICOALEATORIO { get; set; }

        public int SERIE { get; set; }

        public int NUMERO { get; set; }

        [Required]
        [StringLength(44)]
        public string CHAVEACESSO { get; set; }

        /// <summary>
        /// This holds the raw nullable code, and the related entity is reached through
        /// SITUACAONFCE1. The suffix is needed because a class cannot have two members with the
        /// same name.
        /// </summary>
        public short? SITUACAONFCE { get; set; }

        [StringLength(255)]
        public string JUSTIFICATIVACANCELAMENTO { get; set; }

        public long? PROTOCOLOCANCELAMENTO { get; set; }

        public DateTime? DATAHORAEMISSAO { get; set; }

        public decimal? SUBTOTAL { get; set; }

        public decimal? ACRESCIMO { get; set; }

        public decimal? DESCONTO { get; set; }

        public decimal? VALOR { get; set; }

        public short? TIPOEMISSAO { get; set; }

        public long? CODNFINFO { get; set; }

        public string NUMEROPROTOCOLO { get; set; }

        public short? CODIGOESTACAO { get; set; }

        [StringLength(1)]
        public string ARQUIVOCOPIADO { get; set; }

        public DateTime? CONSOLIDADOEM { get; set; }

        [StringLength(400)]
        public string CAMINHOXML { get; set; }

        /// <summary>
        /// Navigation properties are virtual so Entity Framework can load them lazily when proxies
        /// are enabled.
        /// </summary>
        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual SITUACAONFCE SITUACAONFCE1 { get; set; }

        public virtual ICollection<EVENTONFCE> EVENTONFCE { get; set; }

        public virtual ICollection<SOLICNFINFO> SOLICNFINFO { get; set; }

        public virtual NFINFO NFINFO { get; set; }

    }
}
