/*
 * Carries a campaign's name and type and the singular and plural wording of its currency, all
 * defaulting to empty.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class CampaignResult
{
    public string Name { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string CurrencyPlural { get; set; } = string.Empty;
    public string CurrencySingular { get; set; } = string.Empty;
}
