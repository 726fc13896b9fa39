/*
 * Pairs a short provider code with its name, nothing more.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class ProvedorOrigemModel
    {
        public short Codigo { get; set; }
        public string Nome { get; set; }
    }
}
