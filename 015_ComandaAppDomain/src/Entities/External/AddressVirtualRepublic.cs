/*
 * Carries Resultado and Resultado_Txt, plus state, city, district, street type and street fields,
 * all as nullable strings and with no mapping logic.
 */
namespace ComandaApp.Domain.Entities.External;
using Newtonsoft.Json;

public class AddressVirtualRepublic
{
    public string? Resultado { get; set; }
    public string? Resultado_Txt { get; set; }
    public string? Uf { get; set; }
    public string? Cidade { get; set; }
    public string? Bairro { get; set; }
    public string? Tipo_Logradouro { get; set; }
    public string? Logradouro { get; set; }

}
