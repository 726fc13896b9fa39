/*
 * Address lines for receipts, used by both the establishment header and the delivery block.
 */
namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    public class EnderecoContaInfo
    {
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string Referencia { get; set; }
    }
}
