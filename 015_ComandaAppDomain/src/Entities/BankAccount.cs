/*
 * Maps a row of CONTASBANCARIAS with an optional initial balance and invoice closing day, and
 * exposes the accounts payable entries that reference the account.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CONTASBANCARIAS")]
public class BankAccount
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("SALDOINICIAL")]
    public decimal? InitialBalance { get; set; }

    [Column("DIAFECHAMENTOFATURA")]
    public int? InvoiceClosingDay { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;

    [Column("TIPO")]
    [StringLength(1)]
    public char Type { get; set; }

    // Propriedades de Navegação
    public virtual ICollection<AccountsPayable> AccountsPayable { get; set; }

    /// <summary>
    /// Starts AccountsPayable as an empty set, so a new account can receive entries without a null
    /// check before Entity Framework loads or fills it.
    /// </summary>
    public BankAccount()
    {
        AccountsPayable = new HashSet<AccountsPayable>();
    }
}
