/*
 * Maps a row of CLIENTEORIGEM, a described origin with a nullable delete date, and lists the
 * contacts that reference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CLIENTEORIGEM")]
public class ClientOrigin
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DESCRICAO")]
    [StringLength(200)]
    public string Description { get; set; } = string.Empty;

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    // Propriedades de Navegação
    public virtual ICollection<Contact> Contacts { get; set; }

    /// <summary>
    /// Contacts starts as an empty set, so it is never null on a new instance.
    /// </summary>
    public ClientOrigin()
    {
        Contacts = new HashSet<Contact>();
    }
}
