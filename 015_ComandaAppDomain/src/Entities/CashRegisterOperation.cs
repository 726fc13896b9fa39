/*
 * Records one cash movement in CAIXAOPERACAO for a cash register and a payment method. It has
 * nullable entry and exit amounts, an optional accounts payable link and a one-character Type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAIXAOPERACAO")]
public class CashRegisterOperation
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// CashRegisterId and PaymentMethodId are non-nullable, so every operation must name a register
    /// and a payment method. AccountsPayableId below is nullable and may stay empty.
    /// </summary>
    [Column("CODIGOCAIXA")]
    public int CashRegisterId { get; set; }

    [Column("CODIGOFORMAPAGAMENTO")]
    public int PaymentMethodId { get; set; }

    [Column("DATAOPERACAO")]
    public DateTime OperationDate { get; set; }

    /// <summary>
    /// EntryValue and ExitValue are separate nullable columns, and nothing in this class requires
    /// exactly one of them to be set.
    /// </summary>
    [Column("VALORENTRADA")]
    public decimal? EntryValue { get; set; }

    [Column("VALORSAIDA")]
    public decimal? ExitValue { get; set; }

    [Column("CODIGOCONTASPAGAR")]
    public int? AccountsPayableId { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(200)]
    public string? Observation { get; set; }

    [Column("TIPO")]
    [StringLength(1)]
    public char Type { get; set; }

    // Propriedades de Navegação
    [ForeignKey("CashRegisterId")]
    public virtual CashRegister? CashRegister { get; set; }

    [ForeignKey("PaymentMethodId")]
    public virtual PaymentMethod? PaymentMethod { get; set; }

    [ForeignKey("AccountsPayableId")]
    public virtual AccountsPayable? AccountsPayable { get; set; }
}
