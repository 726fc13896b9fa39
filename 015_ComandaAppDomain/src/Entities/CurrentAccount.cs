/*
 * Stores one movement of a client's current account in table CONTACORRENTE, with initial balance,
 * credit, debit and final balance as separate nullable amounts. A movement may point to an order,
 * a payment, the user who recorded it, and another CurrentAccount row it reverses. The constructor
 * starts the Payments collection empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONTACORRENTE")]
    public class CurrentAccount
    {
        public CurrentAccount()
        {
            Payments = new HashSet<Payment>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCLIENTE")]
        public int ClientId { get; set; }

        [Column("CODIGOPEDIDO")]
        public int? OrderId { get; set; }

        [Column("DATAHORA")]
        public DateTime DateTime { get; set; }

        [Column("SALDOINICIAL")]
        public decimal? InitialBalance { get; set; }

        [Column("CREDITO")]
        public decimal? Credit { get; set; }

        [Column("DEBITO")]
        public decimal? Debit { get; set; }

        [Column("SALDOFINAL")]
        public decimal? FinalBalance { get; set; }

        [Column("CODIGOPAGAMENTO")]
        public int? PaymentId { get; set; }

        [Column("OBSERVACAO")]
        [StringLength(200)]
        public string Observation { get; set; } = string.Empty;

        [Column("CODIGOUSUARIO")]
        public int? UserId { get; set; }

        /// <summary>
        /// A single character that defaults to 'N'; StringLength(1) matches the one-character CLR
        /// type.
        /// </summary>
        [Column("IMPORTADO")]
        [StringLength(1)]
        public char Imported { get; set; } = 'N';

        /// <summary>
        /// Refers to another row of this same table, reached through the ReversedAccount
        /// navigation.
        /// </summary>
        [Column("CODIGOCONTAESTORNADA")]
        public int? ReversedAccountId { get; set; }

        /// <summary>
        /// A pair of nullable shorts that CustomizedProduct and DeliveryFee also carry.
        /// </summary>
        [Column("VERSAOREG")]
        public short? VersionReg { get; set; }

        [Column("VERSAOSINC")]
        public short? VersionSync { get; set; }

        // Navigation properties
        [ForeignKey("ClientId")]
        public virtual Contact Client { get; set; } = null!;

        [ForeignKey("OrderId")]
        public virtual Order? Order { get; set; }

        [ForeignKey("PaymentId")]
        public virtual Payment? Payment { get; set; }

        [ForeignKey("UserId")]
        public virtual User? User { get; set; }

        [ForeignKey("ReversedAccountId")]
        public virtual CurrentAccount? ReversedAccount { get; set; }

        /// <summary>
        /// This collection is separate from the single Payment reached through PaymentId.
        /// </summary>
        public virtual ICollection<Payment> Payments { get; set; }
    }
}
