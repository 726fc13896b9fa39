/*
 * Maps USUARIOS to a login account tied to exactly one Contact through ContactId. It holds the
 * login, type, password text, an active flag, a remember-password value and the user's Access
 * records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("USUARIOS")]
    public class User
    {
        [Column("LOGIN")]
        [StringLength(20)]
        public string Username { get; set; } = string.Empty;

        [Column("TIPO")]
        [StringLength(20)]
        public string Type { get; set; } = string.Empty;

        [Column("SENHA")]
        [StringLength(100)]
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Active is a single char, and a new user starts as 'S'.
        /// </summary>
        [Column("ATIVO")]
        public char Active { get; set; } = 'S';

        public User()
        {
            Accesses = new HashSet<Access>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCONTATO")]
        public int ContactId { get; set; }

        [Column("VERSAOREG")]
        public short? VersionReg { get; set; }

        [Column("VERSAOSINC")]
        public short? VersionSync { get; set; }

        /// <summary>
        /// RememberPassword is stored as a short, not a bool.
        /// </summary>
        [Column("MEMORIZARSENHA")]
        public short RememberPassword { get; set; }

        /// <summary>
        /// ContactId is non-nullable, so every user has a contact. ToDto reads
        /// CreatorUser.Contact.Name through this navigation to show who opened an order.
        /// </summary>
        [ForeignKey("ContactId")]
        public virtual Contact Contact { get; set; }

        public virtual ICollection<Access> Accesses { get; set; }
    }
}
