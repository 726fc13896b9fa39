/*
 * Maps TIPODOCUMENTODESTINATARIO as a lookup with a short key and a name of up to 255 characters,
 * holding the Contact rows that reference it; the constructor starts that set empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("TIPODOCUMENTODESTINATARIO")]
public class RecipientDocumentType
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }
    
    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; } = string.Empty;
    
    // Navigation properties
    public virtual ICollection<Contact> Contacts { get; set; }
    
    public RecipientDocumentType()
    {
        Contacts = new HashSet<Contact>();
    }
}
