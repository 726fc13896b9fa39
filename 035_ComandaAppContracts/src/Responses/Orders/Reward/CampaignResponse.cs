namespace ComandaApp.Contracts.Responses.Orders.Reward;

/// <summary>
/// Loyalty campaign shown with a reward result, with the names of its currency.
/// </summary>
public class CampaignResponse
{
    public string? Name { get; set; }
    public string? Type { get; set; }
    public string? CurrencySingular { get; set; }
    public string? CurrencyPlural { get; set; }
}
