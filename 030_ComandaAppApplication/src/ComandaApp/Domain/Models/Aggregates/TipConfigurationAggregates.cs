/*
 * Holds tip settings: an active flag, two optional numeric identifiers and a decimal percentage
 * limit, without behavior.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Models.Aggregates;

public class TipConfigurationAggregates
{
    public bool Active { get; set; }
    public int? TipProductId { get; set; }
    public int? ExcessTipProductCode { get; set; }
    public decimal TipPercentageLimit { get; set; }
}
