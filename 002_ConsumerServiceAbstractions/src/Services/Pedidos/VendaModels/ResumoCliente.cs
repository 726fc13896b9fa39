/*
 * Holds the client name and phone for a printed summary.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class ResumoCliente
    {
        public string Nome { get; set; }
        public string Telefone { get; set; }
    }
}
