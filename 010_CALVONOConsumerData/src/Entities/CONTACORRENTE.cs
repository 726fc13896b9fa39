/*
 * Maps each row of the CONTACORRENTE table in schema Firebird to an Entity Framework entity. It
 * holds the entry's scalar columns and virtual navigation properties to a contact, an order, a
 * payment, a user, further payments and other entries of this same table.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.CONTACORRENTE")]
    public partial class CONTACORRENTE
    {
        /// <summary>
        /// Both collection navigations start as empty sets, so a new entry can take related items
        /// before Entity Framework loads or attaches it.
        /// </summary>
        public CONTACORRENTE()
        {
            CONTACORRENTE1 = new HashSet<CONTACORRENTE>();
            PAGAMENTOS1 = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCLIENTE { get; set; }

        public int? CODIGOPEDIDO { get; set; }

        /// <summary>
        /// Required rejects null and, by default, an empty string when the context validates on
        /// save.
        /// </summary>
        [Required]
        [StringLength(200)]
        public string OBSERVACAO { get; set; }

        public DateTime DATAHORA { get; set; }

        /// <summary>
        /// All four amounts are nullable, so an unset amount stays null and is not read as zero.
        /// </summary>
        public decimal? SALDOINICIAL { get; set; }

        public decimal? CREDITO { get; set; }

        public decimal? DEBITO { get; set; }

        public decimal? SALDOFINAL { get; set; }

        public int? CODIGOPAGAMENTO { get; set; }

        [StringLength(1)]
        public string IMPORTADO { get; set; }

        public int? CODIGOUSUARIO { get; set; }

        public int? CODIGOCONTAESTORNADA { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public virtual CONTATOS CONTATOS { get; set; }

        /// <summary>
        /// CONTACORRENTE1 and CONTACORRENTE2 point at entries of this same table, not at another
        /// entity type.
        /// </summary>
        public virtual ICollection<CONTACORRENTE> CONTACORRENTE1 { get; set; }

        public virtual CONTACORRENTE CONTACORRENTE2 { get; set; }

        public virtual PAGAMENTOS PAGAMENTOS { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }

        public virtual ICollection<PAGAMENTOS> PAGAMENTOS1 { get; set; }
    }
}
