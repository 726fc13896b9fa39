/*
 * Maps a queued message with a name, tag, body, ticket number and optional expiry, keyed by a
 * string id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("FILAMENSAGEM")]
public class MessageQueue
{
    /// <summary>
    /// A new instance gets a fresh GUID string, 36 characters in the default format, which fits the
    /// length limit.
    /// </summary>
    [Key]
    [StringLength(36)]
    [Column("ID")]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Column("NOME")]
    public string Name { get; set; } = string.Empty;

    [Column("TAG")]
    public string Tag { get; set; } = string.Empty;

    [Column("MENSAGEM")]
    public string Message { get; set; } = string.Empty;

    [Column("OBSERVACAO")]
    public string? Observation { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so a new instance holds DateTime.MinValue until it is assigned.
    /// </summary>
    [Column("INSERIDAEM")]
    public DateTime InsertedInto { get; set; }

    [Column("NUMERORETIRADA")]
    public int TicketNumber { get; set; }

    [Column("EXPIRAEM")]
    public DateTime? ExpireIn { get; set; } = null;
}
