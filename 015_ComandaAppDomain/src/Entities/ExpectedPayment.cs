/*
 * Maps a payment expected for an order: amount, change, method, card operator and credential data,
 * and payment, effective and delete dates. It has optional links to the Payment that settles it
 * and to the users involved. OrderId is required and backed by a non-null Order navigation. Every
 * other link is nullable, so a row can exist before its method, payment or card details are known.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PAGAMENTOSPREVISTOS")]
public class ExpectedPayment
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOPEDIDO")]
    public int OrderId { get; set; }

    [Column("CODIGOFORMAPAGAMENTO")]
    public int? PaymentMethodId { get; set; }

    /// <summary>
    /// Stays null until a Payment row is linked; the Payment navigation below resolves through this
    /// key.
    /// </summary>
    [Column("CODIGOPAGAMENTO")]
    public int? PaymentId { get; set; }

    [Column("CODIGOUSUARIO")]
    public int? UserId { get; set; }

    [Column("VALOR")]
    public decimal? Value { get; set; }

    [Column("VALORTROCO")]
    public decimal? ChangeAmount { get; set; }

    [Column("DATAPAGAMENTO")]
    public DateTime? PaymentDate { get; set; }

    [Column("OPERADORACARTAO")]
    public short? CardOperatorId { get; set; }

    [Column("DATAEFETIVACAO")]
    public DateTime? EffectiveDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    /// <summary>
    /// Unlike UserId, this user key has no navigation property, so the registering User has to be
    /// fetched by its id.
    /// </summary>
    [Column("CODIGOUSUARIOCADASTRO")]
    public int? RegisterUserId { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

    /// <summary>
    /// A one-character flag kept as a string, so null, empty and a single character are all
    /// possible values.
    /// </summary>
    [Column("PREPAGO")]
    [StringLength(1)]
    public string? Prepaid { get; set; }

    [Column("CODIGOCREDENCIADORACARTAO")]
    public short? CardCredentialId { get; set; }

    [Column("NUMEROAUTORIZACAOCARTAO")]
    [StringLength(50)]
    public string? CardAuthorizationNumber { get; set; }

    /// <summary>
    /// null! only silences the nullable warning; a new instance holds null here until the order is
    /// set.
    /// </summary>
    [ForeignKey("OrderId")]
    public virtual Order Order { get; set; } = null!;

    [ForeignKey("PaymentMethodId")]
    public virtual PaymentMethod? PaymentMethod { get; set; }

    [ForeignKey("PaymentId")]
    public virtual Payment? Payment { get; set; }

    [ForeignKey("UserId")]
    public virtual User? User { get; set; }

    [ForeignKey("CardOperatorId")]
    public virtual CardOperator? CardOperator { get; set; }

    [ForeignKey("CardCredentialId")]
    public virtual CardCredential? CardCredential { get; set; }
}
