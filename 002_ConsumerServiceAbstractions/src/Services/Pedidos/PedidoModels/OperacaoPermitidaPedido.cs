/*
 * Holds flags for the operations an order allows. Every flag is false by default, so a new
 * instance allows none of them until each is set.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class OperacaoPermitidaPedido
    {
        public bool EmFechamento { get; set; }
        public bool ImprimirContaResumida { get; set; }
        public bool ImprimirFicha { get; set; }
        public bool PermiteEnviarAppEntregador { get; set; }
        public bool PermiteExcluir { get; set; }
        public bool PermiteRecalcular { get; set; }
        public bool TransferirItens { get; set; }
    }
}
