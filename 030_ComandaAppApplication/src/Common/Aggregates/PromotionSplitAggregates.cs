/*
 * Pairs a count of normal items with a count of free items.
 */
namespace ComandaApp.Application.Common.Aggregates;

public class PromotionSplitAggregates
{
    public int NormalItems { get; set; }
    public int FreeItems { get; set; }
}
