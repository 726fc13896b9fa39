namespace ComandaApp.Contracts.Responses.Orders.Items;

/// <summary>
/// Client linked to the order; DocumentType is "CPF", "CNPJ", "Estrangeiro", "Nenhum" or null.
/// </summary>
public class ClientDataResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? DocumentNumber { get; set; }
    public string? DocumentType { get; set; }
}
