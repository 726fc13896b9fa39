/*
 * Maps a campaign row in CAMPANHA with point values, currency labels, validity and audit dates. It
 * holds three child collections: the contacts linked to the campaign, its purchase items and its
 * exchange items. The constructor prepares those collections and a default flag, so a new campaign
 * is usable before it is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAMPANHA")]
public class Campaign
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("NOME")]
    [StringLength(80)]
    public string? Name { get; set; }

    [Column("TIPO")]
    [StringLength(20)]
    public string? Type { get; set; }

    [Column("PONTUACAOCOMPRA")]
    public decimal PurchasePoints { get; set; }

    [Column("PONTUACAOTROCA")]
    public decimal ExchangePoints { get; set; }

    [Column("MOEDASINGULAR")]
    [StringLength(40)]
    public string? CurrencySingular { get; set; }

    [Column("MOEDAPLURAL")]
    [StringLength(40)]
    public string? CurrencyPlural { get; set; }

    [Column("STATUS")]
    [StringLength(20)]
    public string? Status { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

    /// <summary>
    /// Validity is a plain int with no unit given here. LimitDate and ExpirationDate below are
    /// separate nullable dates and are not computed from it.
    /// </summary>
    [Column("VALIDADE")]
    public int Validity { get; set; }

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

    [Column("DATALIMITE")]
    public DateTime? LimitDate { get; set; }

    [Column("DATAEXPIRAR")]
    public DateTime? ExpirationDate { get; set; }

    [Column("VERIFICACOMPLEMENTOS")]
    [StringLength(1)]
    public char CheckComplements { get; set; }

     public virtual ICollection<CampaignContact> CampaignContacts { get; set; }
    public virtual ICollection<CampaignPurchaseItem> PurchaseItems { get; set; }
    public virtual ICollection<CampaignExchangeItem> ExchangeItems { get; set; }

    /// <summary>
    /// Each collection starts empty, so items can be added before saving. CheckComplements defaults
    /// to 'N', so a new campaign never carries the char default '\0' into its one-character column.
    /// </summary>
    public Campaign()
    {
        CampaignContacts = new HashSet<CampaignContact>();
        PurchaseItems = new HashSet<CampaignPurchaseItem>();
        ExchangeItems = new HashSet<CampaignExchangeItem>();
        CheckComplements = 'N';
    }
}
