/*
 * Single free-text field for a customer search request.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels
{
    public class PesquisaClienteParam
    {
        public string Conteudo { get; set; }
    }
}
