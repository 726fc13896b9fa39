/*
 * Maps the FORNECEDORES table to a supplier record that holds identity and tax numbers, company
 * and trade names, address parts, phones, email and sync version counters, plus the accounts
 * payable that refer to it. Every column except the integer key is nullable. The StringLength
 * attributes cap each text field, from 2 characters for State up to 255 for Address.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{

    [Table("FORNECEDORES")]
    public class Supplier
    {
        /// <summary>
        /// AccountsPayable starts as an empty set, so a new supplier can collect payables without a
        /// null check.
        /// </summary>
        public Supplier()
        {
            AccountsPayable = new HashSet<AccountsPayable>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("DATADELETE")]
        public DateTime? DeleteDate { get; set; }

        [Column("VERSAOREG")]
        public short? VersionReg { get; set; }

        [Column("VERSAOSINC")]
        public short? VersionSync { get; set; }

        [Column("CNPJOUCPF")]
        [StringLength(18)]
        public string? TaxId { get; set; }

        [Column("CEP")]
        [StringLength(10)]
        public string? ZipCode { get; set; }

        [Column("BAIRRO")]
        [StringLength(60)]
        public string? Neighborhood { get; set; }

        [Column("COMPLEMENTO")]
        [StringLength(60)]
        public string? Complement { get; set; }

        [Column("CIDADE")]
        [StringLength(60)]
        public string? City { get; set; }

        [Column("NOME")]
        [StringLength(80)]
        public string? Name { get; set; }

        [Column("UF")]
        [StringLength(2)]
        public string? State { get; set; }

        [Column("EMAIL")]
        [StringLength(80)]
        public string? Email { get; set; }

        [Column("RGOUIE")]
        [StringLength(20)]
        public string? IdNumber { get; set; }

        /// <summary>
        /// Number is free text of up to 60 characters, so it is not limited to digits and can hold
        /// letters or ranges.
        /// </summary>
        [Column("NUMERO")]
        [StringLength(60)]
        public string? Number { get; set; }

        [Column("RAZAOSOCIAL")]
        [StringLength(80)]
        public string? CompanyName { get; set; }

        [Column("ENDERECO")]
        [StringLength(255)]
        public string? Address { get; set; }

        [Column("FONEPRINCIPAL")]
        [StringLength(15)]
        public string? MainPhone { get; set; }

        [Column("FONESECUNDARIO")]
        [StringLength(15)]
        public string? SecondaryPhone { get; set; }

        /// <summary>
        /// This is the inverse navigation of the payables linked to this supplier. It is virtual so
        /// the ORM can override it for lazy loading.
        /// </summary>
        public virtual ICollection<AccountsPayable> AccountsPayable { get; set; }
    }
}
