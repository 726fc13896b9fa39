/*
 * An address option carrying just a street string (Logradouro).
 */
namespace Consumer.ServiceAbstractions.Services.Credenciais.EnderecoModels
{
    public class OpcaoEnderecoModel
    {
        public string Logradouro { get; set; }
    }
}
