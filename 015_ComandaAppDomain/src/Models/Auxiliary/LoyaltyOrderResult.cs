/*
 * Describes loyalty data for an order: display mode, option, exhibition type, an optional client
 * name, and a per-campaign summary list that starts empty.
 */
using ComandaApp.Domain.Enums;

namespace ComandaApp.Domain.Models.Auxiliary;

public class LoyaltyOrderResult
{
    public LoyaltyVisualizationMode VisualizationMode { get; set; }
    public string? ClientName { get; set; }
    public LoyaltyOption Option { get; set; }
    public List<LoyaltyPointingSummaryResult> Summaries { get; set; } = new();
    public LoyaltyExhibitionType ExhibitionType { get; set; }
}
