namespace ComandaApp.Contracts.Requests.Customers;

/// <summary>
/// Cadastro rápido de cliente: nome e telefone obrigatórios; e-mail, CEP e número opcionais.
/// </summary>
public class CreateCustomerRequest
{
    public string Name { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? PostalCode { get; set; }
    public string? Number { get; set; }
}
