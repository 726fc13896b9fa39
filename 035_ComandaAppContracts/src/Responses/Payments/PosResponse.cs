namespace ComandaApp.Contracts.Responses.Payments;

/// <summary>
/// A POS terminal: its id and display name.
/// </summary>
public class PosResponse
{
    public int PosId { get; set; }
    public string Name { get; set; } = string.Empty;
}
