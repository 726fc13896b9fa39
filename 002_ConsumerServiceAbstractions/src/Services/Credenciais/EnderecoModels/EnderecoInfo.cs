/*
 * Short address view: district, city and street, all strings.
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels
{
    public class EnderecoInfo
    {
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Logradouro { get; set; }
    }
}
