/*
 * Address record tied to a contact through CodigoContato. It holds street, number, district, city,
 * UF, postal code, nullable municipality and country codes, nullable double coordinates, and a
 * Principal flag that defaults to false.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels
{
    public class EnderecoDto
    {
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public string Cidade { get; set; }
        public int Codigo { get; set; }
        public int CodigoContato { get; set; }
        public int? CodigoMunicipio { get; set; }
        public int? CodigoPais { get; set; }
        public string Complemento { get; set; }
        public string Descricao { get; set; }
        public double? Lat { get; set; }
        public string Logradouro { get; set; }
        public double? Lon { get; set; }
        public string Numero { get; set; }
        public bool Principal { get; set; }
        public string Referencia { get; set; }
        public string UF { get; set; }
    }
}
