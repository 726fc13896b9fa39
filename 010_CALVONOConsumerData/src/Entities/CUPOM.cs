/*
 * Entity for a coupon row: a name, a validity window, ATIVO and OCULTO flags, optional minimum
 * order value and usage limits, and a discount value and type. Three navigation collections link
 * it to product details, schedule entries and orders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CUPOM")]
    public class CUPOM
    {
        /// <summary>
        /// All three collections start as empty HashSets, so callers can add related rows to a new
        /// coupon without null checks.
        /// </summary>
        public CUPOM()
        {
            CUPOMPRODUTODETALHE = new HashSet<CUPOMPRODUTODETALHE>();
            CUPOMAGENDA = new HashSet<CUPOMAGENDA>();
            PEDIDOS = new HashSet<PEDIDOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// NOME is both required and capped at 20 characters, so annotation validation rejects a
        /// null name or a longer one.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string NOME { get; set; }

        public DateTime VALIDADEINICIO { get; set; }

        public DateTime VALIDADEFIM { get; set; }

        public bool ATIVO { get; set; }

        public string ORIGEM { get; set; }

        public bool SOMENTEPRIMEIRACOMPRA { get; set; }

        public decimal? VALORMINIMOPEDIDO { get; set; }

        public int? QTDLIMITEGERAL { get; set; }

        public int? QTDLIMITECLIENTE { get; set; }

        public decimal DESCONTOVALOR { get; set; }

        public string DESCONTOTIPO { get; set; }

        public string APLICACAOTIPO { get; set; }

        [StringLength(60)]
        public string DESCRICAO { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public bool OCULTO { get; set; }

        public virtual ICollection<CUPOMPRODUTODETALHE> CUPOMPRODUTODETALHE { get; set; }

        public virtual ICollection<CUPOMAGENDA> CUPOMAGENDA { get; set; }

        public virtual ICollection<PEDIDOS> PEDIDOS { get; set; }
    }
}
