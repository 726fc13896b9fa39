/*
 * Holds the same six nullable address fields as AddressViaCep under the same names, and has no
 * logic.
 */
namespace ComandaApp.Domain.Entities.External;

public class NormalizedAddress
{
    public string? Cep { get; set; }
    public string? Logradouro { get; set; }
    public string? Complemento { get; set; }
    public string? Bairro { get; set; }
    public string? Localidade { get; set; }
    public string? Uf { get; set; }

}
