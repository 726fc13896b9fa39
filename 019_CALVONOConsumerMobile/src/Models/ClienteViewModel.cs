namespace CALVONO.Consumer.Mobile.Models
{
    /// <summary>Cadastro rápido de cliente no pedido; o CEP é opcional e completa o endereço.</summary>
    public class ClienteViewModel
    {
        public string Nome { get; set; }
        public string Telefone { get; set; }
        public string Email { get; set; }
        public string Cep { get; set; }
        public string Numero { get; set; }
    }
}
