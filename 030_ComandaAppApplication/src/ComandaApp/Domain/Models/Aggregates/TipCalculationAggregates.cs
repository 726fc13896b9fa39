/*
 * Pairs a normal and an excess decimal amount, with no logic.
 */
namespace ComandaApp.Domain.Models.Aggregates;

public class TipCalculationAggregates
{
    public decimal NormalValue { get; set; }
    public decimal ExcessValue { get; set; }
}
