/*
 * An item observation made of free text plus a list of keyed descriptions, both empty by default.
 */
namespace ComandaApp.Contracts.Responses.Orders;

public class ItemObservationResponse  
{
    public string Free { get; set; } = string.Empty;
    public List<ItemObservationItemResponse> List { get; set; } = new List<ItemObservationItemResponse>();
}

/// <summary>
/// One keyed description entry within the observation list.
/// </summary>
public class ItemObservationItemResponse
{
    public int Key { get; set; }
    public string Description { get; set; } = string.Empty;
}
