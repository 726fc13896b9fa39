/*
 * A selectable observation option: an id and its display name.
 */
namespace ComandaApp.Contracts.Responses.Catalog.Observations;

public class ObservationOptionResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
