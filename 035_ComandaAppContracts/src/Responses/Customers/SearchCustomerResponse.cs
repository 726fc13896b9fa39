namespace ComandaApp.Contracts.Responses.Customers;

/// <summary>
/// Cliente encontrado ou cadastrado; Phone é o telefone principal.
/// </summary>
public class SearchCustomerResponse
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
}
