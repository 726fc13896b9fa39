/*
 * Maps a join table that pairs one contact id with one function id, linking Contact and Function.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CONTATOFUNCAO")]
    public class ContactFunction
    {
        [Column("CODIGOCONTATO")]
        public int ContactId { get; set; }

        [Column("CODIGOFUNCAO")]
        public int FunctionId { get; set; }

        /// <summary>
        /// The null! initializer only silences nullable warnings, so the navigation is still null
        /// until it is assigned or loaded.
        /// </summary>
        [ForeignKey("ContactId")]
        public virtual Contact Contact { get; set; } = null!;

        [ForeignKey("FunctionId")]
        public virtual Function Function { get; set; } = null!;
    }
}
