/*
 * Maps one row of the CONTASPAGAR table to an entity through data-annotation attributes. Each row
 * holds a payable amount with its due date, installment position, payment figures and version
 * columns. The category, supplier and bank-account ids are each paired with a virtual navigation
 * property. Each ForeignKey attribute names its id property as a string, so renaming an id
 * property also means changing that string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CONTASPAGAR")]
public class AccountsPayable
{
    public AccountsPayable()
    {
        // Starts the collection empty rather than null, so operations can be added to a new
        // payable before it is saved.
        CashRegisterOperations = new HashSet<CashRegisterOperation>();
    }
    
   #region Propriedades
   
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// Non-nullable, unlike SupplierId and BankAccountId, so every payable must reference a
    /// category.
    /// </summary>
    [Column("CODIGOCATEGORIACONTAS")]
    public int AccountCategoryId { get; set; }

    [Column("CODIGOFORNECEDOR")]
    public int? SupplierId { get; set; }

    [Column("CODIGOCONTABANCARIA")]
    public int? BankAccountId { get; set; }

    /// <summary>
    /// Stored as text of at most six characters, the limit set by StringLength.
    /// </summary>
    [Column("COMPETENCIA")]
    [StringLength(6)]
    public string Competence { get; set; } = string.Empty;   

    [Column("DESCRICAO")]
    [StringLength(80)]
    public string Description { get; set; } = string.Empty;
       
    [Column("OBSERVACAO")]
    [StringLength(100)]
    public string Observation { get; set; } = string.Empty;
       
    [Column("PARCELA")]
    public int Installment { get; set; }
           
    [Column("TOTALPARCELAS")]
    public int TotalInstallments { get; set; }
       
    [Column("DATAVENCIMENTO")]
    public DateTime DueDate { get; set; }
           
    [Column("VALOR")]
    public decimal Value { get; set; }

    /// <summary>
    /// PaymentDate and the amounts after it are nullable, so a row can exist before any payment
    /// figures are recorded.
    /// </summary>
    [Column("DATAPAGAMENTO")]
    public DateTime? PaymentDate { get; set; }
           
    [Column("DESCONTOS")]
    public decimal? Discounts { get; set; }

    [Column("JUROSMULTA")]
    public decimal? InterestPenalty { get; set; }

    [Column("VALORPAGO")]
    public decimal? PaidValue { get; set; }

    [Column("CODIGOREFERENCIA")]
    public int? ReferenceId { get; set; }
       
    [Column("DATACADASTRO")]
    public DateTime RegistrationDate { get; set; }
       
    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }
           
    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }
           
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    #endregion

    #region Navegação
    
    [ForeignKey("AccountCategoryId")]
    public virtual AccountCategory AccountCategory { get; set; }
    
    [ForeignKey("SupplierId")]
    public virtual Supplier Supplier { get; set; }

    [ForeignKey("BankAccountId")]
    public virtual BankAccount BankAccount { get; set; }

    public virtual ICollection<CashRegisterOperation> CashRegisterOperations { get; set; }

    #endregion
}
