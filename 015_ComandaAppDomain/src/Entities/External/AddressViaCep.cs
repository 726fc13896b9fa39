/*
 * Carries six address fields as nullable strings (postal code, street, complement, district,
 * locality and state) and has no logic.
 */
namespace ComandaApp.Domain.Entities.External;

using Newtonsoft.Json;

public class AddressViaCep
{
    public string? Cep { get; set; }
    public string? Logradouro { get; set; }
    public string? Complemento { get; set; }
    public string? Bairro { get; set; }
    public string? Localidade { get; set; }
    public string? Uf { get; set; }

}
