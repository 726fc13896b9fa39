using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

/// <summary>
/// Represents a hierarchical category for financial accounts, supporting parent-child relationships
/// to create a tree structure for organizing accounts payable and receipts.
/// </summary>
/// <remarks>
/// Account categories allow users to organize financial transactions in a structured hierarchy.
/// For example: Expenses > Payroll > Salaries, or Receipts > Sales > Retail.
/// </remarks>
[Table("CATEGORIACONTAS")]
public class AccountCategory
{
    /// <summary>
    /// The collections are built in the constructor so navigation code never meets null before
    /// loading.
    /// </summary>
    public AccountCategory()
    {
        // Children point back through ParentId; a root category has a null ParentId.
        ChildCategories = new HashSet<AccountCategory>();
        AccountsPayable = new HashSet<AccountsPayable>();
        Payments = new HashSet<Payment>();
    }
    
    /// <summary>
    /// Gets or sets the unique identifier for the account category.
    /// </summary>
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the parent category in the hierarchy.
    /// If null, this category is a root category.
    /// </summary>
    [Column("CODIGOPAI")]
    public int? ParentId { get; set; }

    /// <summary>
    /// Gets or sets the descriptive name of the account category.
    /// </summary>
    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the version control number for database synchronization.
    /// </summary>
    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    /// <summary>
    /// Gets or sets the version number used for synchronization purposes.
    /// </summary>
    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the report group (DRE group) this category belongs to.
    /// </summary>
    [Column("CODIGOGRUPODRE")]
    public short? DreGroupId { get; set; }

    /// <summary>
    /// Gets or sets the date and time when the category was marked as deleted (soft delete).
    /// </summary>
    [Column("EXCLUIDAEM")]
    public DateTime? DeletedAt { get; set; }

    /// <summary>
    /// Gets or sets the type of category ('D' = Debit/Payable, 'C' = Credit/Receivable).
    /// </summary>
    [Column("TIPO")]
    [StringLength(1)]
    public char Type { get; set; }

    #region Foreign keys

    /// <summary>
    /// Gets or sets the parent category in the hierarchy.
    /// </summary>
    [ForeignKey("ParentId")]
    public virtual AccountCategory ParentCategory { get; set; }

    /// <summary>
    /// Gets or sets the DRE (Demonstrativo de Resultado do Exercício) report group.
    /// </summary>
    [ForeignKey("DreGroupId")]
    public virtual DreGroup DreGroup { get; set; }

    #endregion

    #region Collections

    /// <summary>
    /// Gets or sets the collection of child categories.
    /// </summary>
    public virtual ICollection<AccountCategory> ChildCategories { get; set; }

    /// <summary>
    /// Gets or sets the collection of accounts payable using this category.
    /// </summary>
    public virtual ICollection<AccountsPayable> AccountsPayable { get; set; }

    /// <summary>
    /// Gets or sets the collection of payments using this category.
    /// </summary>
    public virtual ICollection<Payment> Payments { get; set; }

    #endregion
}
