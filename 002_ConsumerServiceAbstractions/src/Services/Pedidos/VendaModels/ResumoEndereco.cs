/*
 * Holds the delivery address parts for a printed summary. Each is a string, null unless set, so
 * the number and postal code keep their text as given.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoEndereco
    {
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public string Cidade { get; set; }
        public string Complemento { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Referencia { get; set; }
        public string UF { get; set; }
    }
}
