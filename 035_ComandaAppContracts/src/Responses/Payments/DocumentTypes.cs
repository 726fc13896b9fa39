/*
 * A document type as an integer id paired with its description text.
 */
namespace ComandaApp.Contracts.Responses.Payments;

public class DocumentTypes
{
    public int Id { get; set; }

    public string Description { get; set; } = string.Empty;
}
