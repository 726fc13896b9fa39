/*
 * Maps a contact table to a class holding personal, address, tax and account-balance fields, keyed
 * by an int Id. The constructor fills every collection navigation with an empty HashSet, so code
 * can add related items to a new contact without null checks. Single-valued links use ForeignKey
 * attributes that name nullable id properties declared here, which makes each link optional.
 * Functions and Tags hold ContactFunction and ContactTag join rows rather than the functions and
 * tags themselves.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONTATOS")]
    public class Contact
    {
        /// <summary>
        /// The collection properties have no initializer, so this constructor is what keeps them
        /// non-null; setting one to null later would bring back null checks.
        /// </summary>
        public Contact()
        {
            Addresses = new HashSet<Address>();
            Functions = new HashSet<ContactFunction>();
            Tags = new HashSet<ContactTag>();
            Users = new HashSet<User>();
            OrderItemSheets = new HashSet<OrderItemSheet>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        [Column("CODIGOTAXAENTREGA")]
        public int? DeliveryFeeId { get; set; }

        [Column("DATANASCIMENTO")]
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// CreditLimit and CurrentBalance are non-nullable decimals that read as zero unless set,
        /// and nothing in this class compares them or applies BlockSaleAfterLimit.
        /// </summary>
        [Column("LIMITECREDITOCONTACORRENTE")]
        public decimal CreditLimit { get; set; }

        /// <summary>
        /// This flag starts as S at construction and always holds a single char.
        /// </summary>
        [Column("BLOQUEARVENDAAPOSLIMITE")]
        [StringLength(1)]
        public char BlockSaleAfterLimit { get; set; } = 'S';

        [Column("SALDOATUALCONTACORRENTE")]
        public decimal CurrentBalance { get; set; }

        [Column("COMISSAOCOLABORADOR")]
        public int CollaboratorCommission { get; set; }

        [Column("CODIGOCLIENTEORIGEM")]
        public int? ClientOriginId { get; set; }

        [Column("DATAINSERT")]
        public DateTime? InsertDate { get; set; }

        [Column("LAT")]
        public double? Latitude { get; set; }

        [Column("LON")]
        public double? Longitude { get; set; }

        [Column("CONTRIBUINTEICMS")]
        public short? IcmsTaxpayer { get; set; }

        /// <summary>
        /// Archived starts as N at construction.
        /// </summary>
        [Column("ARQUIVARFIADO")]
        [StringLength(1)]
        public char Archived { get; set; } = 'N';

        [Column("VERSAOREG")]
        public short? VersionReg { get; set; }

        [Column("VERSAOSINC")]
        public short? VersionSync { get; set; }

        [Column("CODIGOMUNICIPIO")]
        public int? CityId { get; set; }

        [Column("CODIGOTIPODOCUMENTODESTINATARIO")]
        public short? RecipientDocumentTypeId { get; set; }

        [Column("ICMSDESONDIMINUIVALORNF")]
        public short IcmsReductionLowersInvoiceValue { get; set; }

        [Column("CIDADE")]
        [StringLength(50)]
        public string? City { get; set; }

        [Column("NOME")]
        [StringLength(80)]
        public string? Name { get; set; }

        [Column("ENDERECO")]
        [StringLength(80)]
        public string? Address { get; set; }

        [Column("BAIRRO")]
        [StringLength(60)]
        public string? Neighborhood { get; set; }

        [Column("COMPLEMENTO")]
        [StringLength(150)]
        public string? Complement { get; set; }

        [Column("REFERENCIA")]
        [StringLength(250)]
        public string? Reference { get; set; }

        [Column("TIPO")]
        [StringLength(2)]
        public string? Type { get; set; }

        [Column("CEP")]
        [StringLength(10)]
        public string? ZipCode { get; set; }

        [Column("NUMERO")]
        [StringLength(10)]
        public string? Number { get; set; }

        /// <summary>
        /// TaxId is free text of up to 20 characters, with no format check in this class.
        /// </summary>
        [Column("CNPJOUCPF")]
        [StringLength(20)]
        public string? TaxId { get; set; }

        [Column("UF")]
        [StringLength(2)]
        public string? State { get; set; }

        [Column("EMAIL")]
        [StringLength(80)]
        public string? Email { get; set; }

        [Column("RGOUIE")]
        [StringLength(20)]
        public string? IdNumber { get; set; }

        [Column("FONEPRINCIPAL")]
        [StringLength(15)]
        public string? MainPhone { get; set; }

        [Column("FONERECADOS")]
        [StringLength(15)]
        public string? SecondaryPhone { get; set; }

        [Column("FONECELULAR")]
        [StringLength(15)]
        public string? CellPhone { get; set; }

        [Column("SEXO")]
        [StringLength(1)]
        public string? Gender { get; set; }

        /// <summary>
        /// Each ForeignKey here names a nullable id property, so these links are optional and stay
        /// null when the id is null or the related row is not loaded.
        /// </summary>
        [ForeignKey("ClientOriginId")]
        public virtual ClientOrigin? ClientOrigin { get; set; }

        [ForeignKey("DeliveryFeeId")]
        public virtual DeliveryFee? DeliveryFee { get; set; }

        [ForeignKey("RecipientDocumentTypeId")]
        public virtual RecipientDocumentType? RecipientDocumentType { get; set; }

        public virtual ICollection<OrderItemSheet> OrderItemSheets { get; set; }
        public virtual ICollection<Address> Addresses { get; set; }
        public virtual ICollection<ContactFunction> Functions { get; set; }
        public virtual ICollection<ContactTag> Tags { get; set; }
        public virtual ICollection<User> Users { get; set; }
        /// <summary>
        /// Unlike the other single links, Deliveryman has no ForeignKey attribute, id property or
        /// initializer here, so it is null until assigned or loaded.
        /// </summary>
        public virtual Deliveryman? Deliveryman { get; set; }
    }
}
