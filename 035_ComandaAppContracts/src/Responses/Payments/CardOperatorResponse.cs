namespace ComandaApp.Contracts.Responses.Payments;

/// <summary>
/// A card operator: its id and display name.
/// </summary>
public class CardOperatorResponse
{
    public int CardOperatorId { get; set; }
    public string Name { get; set; } = string.Empty;
}
