/*
 * Maps a cash session in CAIXA owned by one user. It holds opening and closing dates, an initial
 * balance, a stored final balance and a separately informed final balance. It also holds the
 * payments and operations recorded against the session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAIXA")]
public class CashRegister
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOUSUARIO")]
    public int UserId { get; set; }

    [Column("DATAABERTURA")]
    public DateTime OpeningDate { get; set; }

    /// <summary>
    /// ClosingDate, FinalBalance and InformedFinalBalance are nullable, so a row can exist with
    /// only the opening date and initial balance set.
    /// </summary>
    [Column("DATAFECHAMENTO")]
    public DateTime? ClosingDate { get; set; }

    [Column("SALDOINICIAL")]
    public decimal InitialBalance { get; set; }

    [Column("SALDOFINAL")]
    public decimal? FinalBalance { get; set; }

    [Column("SALDOFINALINFORMADO")]
    public decimal? InformedFinalBalance { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

    // Propriedades de Navegação
    [ForeignKey("UserId")]
    public virtual User? User { get; set; }

    public virtual ICollection<Payment> Payments { get; set; }
    public virtual ICollection<CashRegisterOperation> Operations { get; set; }

    /// <summary>
    /// Payments and Operations start empty, so entries can be added to a new register before it is
    /// saved.
    /// </summary>
    public CashRegister()
    {
        Payments = new HashSet<Payment>();
        Operations = new HashSet<CashRegisterOperation>();
    }
}
