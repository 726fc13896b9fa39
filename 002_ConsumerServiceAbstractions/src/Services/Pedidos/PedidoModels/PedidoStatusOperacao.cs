/*
 * Holds three status flags for an order (deleted, closing requested and finished); all are false
 * unless set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoStatusOperacao
    {
        public bool Excluido { get; set; }
        public bool FechamentoSolicitado { get; set; }
        public bool Finalizado { get; set; }
    }
}
