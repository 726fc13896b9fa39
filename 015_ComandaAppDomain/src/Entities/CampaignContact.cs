/*
 * Links one contact to one campaign in CAMPANHACONTATO. It keeps that contact's CurrentBalance and
 * the statement entries tied to this link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAMPANHACONTATO")]
public class CampaignContact
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOCAMPANHA")]
    public int CampaignId { get; set; }

    [Column("CODIGOCONTATO")]
    public int ContactId { get; set; }

    /// <summary>
    /// This is stored as a plain value. Nothing here recalculates it from CampaignStatements, so it
    /// changes only when code assigns it.
    /// </summary>
    [Column("SALDOATUAL")]
    public decimal CurrentBalance { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [ForeignKey("CampaignId")]
    public virtual Campaign? Campaign { get; set; }

    [ForeignKey("ContactId")]
    public virtual Contact? Contact { get; set; }

    public virtual ICollection<CampaignStatement> CampaignStatements { get; set; }

    /// <summary>
    /// Starts CampaignStatements empty, so entries can be added before the row is loaded or saved.
    /// </summary>
    public CampaignContact()
    {
        CampaignStatements = new HashSet<CampaignStatement>();
    }
}
