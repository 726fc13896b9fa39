/*
 * Holds the delivery data of one order in table DELIVERY, keyed by the order's own id, so an order
 * has at most one row here. Nullable timestamps trace preparation, dispatch, arrival and pickup.
 * Name, phones, address and tax ids are stored as text on the row itself, beside optional links to
 * a Contact, an Address, a delivery type and a delivery fee.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("DELIVERY")]
    public class Delivery
    {
        /// <summary>
        /// Serves as both primary key and foreign key, and the same column also drives the Order
        /// navigation.
        /// </summary>
        [Key]
        [Column("CODIGOPEDIDO")]
        public int OrderId { get; set; }

        [Column("FRETE")]
        public decimal? ShippingCost { get; set; }

        [Column("CODIGOCONTATO")]
        public int? ContactId { get; set; }

        [Column("CODIGOTIPOENTREGA")]
        public int? DeliveryTypeId { get; set; }

        /// <summary>
        /// Expected moments exist for preparation, delivery and pickup, each beside the moments
        /// that actually happened. DeliveryLeftTime and ReadyForPickupTime have no expected
        /// partner.
        /// </summary>
        [Column("PREPAROPREVISTOEM")]
        public DateTime? ExpectedPreparationTime { get; set; }

        [Column("PREPAROINICIADOEM")]
        public DateTime? PreparationStartedTime { get; set; }

        [Column("SAIUENTREGAEM")]
        public DateTime? DeliveryLeftTime { get; set; }

        [Column("ENTREGAPREVISTAEM")]
        public DateTime? ExpectedDeliveryTime { get; set; }

        [Column("ENTREGUEEM")]
        public DateTime? DeliveredTime { get; set; }

        [Column("RETIRADAPREVISTAEM")]
        public DateTime? ExpectedPickupTime { get; set; }

        [Column("RETIRADOEM")]
        public DateTime? PickedUpTime { get; set; }

        [Column("PRONTOPARARETIRADAEM")]
        public DateTime? ReadyForPickupTime { get; set; }

        [Column("CODIGOTAXAENTREGA")]
        public int? DeliveryFeeId { get; set; }

        [Column("CODIGOENDERECO")]
        public int? AddressId { get; set; }

        /// <summary>
        /// A short flag, not a bool, like the flags in the other entities.
        /// </summary>
        [Column("AGENDADO")]
        public short Scheduled { get; set; }

        [Column("COMPLEMENTO")]
        [StringLength(150)]
        public string? Complement { get; set; }

        [Column("REFERENCIA")]
        [StringLength(250)]
        public string? Reference { get; set; }

        [Column("CIDADE")]
        [StringLength(50)]
        public string? City { get; set; }

        [Column("NUMERO")]
        [StringLength(10)]
        public string? Number { get; set; }

        [Column("NOME")]
        [StringLength(80)]
        public string? Name { get; set; }

        [Column("ENDERECO")]
        [StringLength(80)]
        public string? Address { get; set; }

        [Column("BAIRRO")]
        [StringLength(60)]
        public string? Neighborhood { get; set; }

        [Column("UF")]
        [StringLength(2)]
        public string? State { get; set; }

        [Column("IDENTIFICADORAPP")]
        [StringLength(36)]
        public string? AppIdentifier { get; set; }

        [Column("FONEPRINCIPAL")]
        [StringLength(15)]
        public string? MainPhone { get; set; }

        [Column("FONERECADOS")]
        [StringLength(15)]
        public string? SecondaryPhone { get; set; }

        [Column("FONECELULAR")]
        [StringLength(15)]
        public string? CellPhone { get; set; }

        /// <summary>
        /// Nine characters fit a Brazilian CEP together with its hyphen.
        /// </summary>
        [Column("CEP")]
        [StringLength(9)]
        public string? ZipCode { get; set; }

        /// <summary>
        /// Unlike the other text fields here, TaxId and IdNumber are non-nullable and default to an
        /// empty string.
        /// </summary>
        [Column("CNPJOUCPF")]
        [StringLength(18)]
        public string TaxId { get; set; } = string.Empty;

        [Column("RGOUIE")]
        [StringLength(20)]
        public string IdNumber { get; set; } = string.Empty;

        [Column("STATUS")]
        [StringLength(1)]
        public string? Status { get; set; }

        [Column("OBSERVACAO")]
        [StringLength(255)]
        public string? Observation { get; set; }

        // Navigation properties
        [ForeignKey("OrderId")]
        public virtual Order Order { get; set; } = null!;

        [ForeignKey("ContactId")]
        public virtual Contact? Contact { get; set; }

        [ForeignKey("DeliveryTypeId")]
        public virtual DeliveryType? DeliveryType { get; set; }

        [ForeignKey("DeliveryFeeId")]
        public virtual DeliveryFee? DeliveryFee { get; set; }

        /// <summary>
        /// Named OrderAddress because the class already has a string property called Address, and
        /// C# forbids two members with the same name.
        /// </summary>
        [ForeignKey("AddressId")]
        public virtual Address? OrderAddress { get; set; }
    }
}
