/*
 * Pairs an order code with its origin enum from CALVONO.Common.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class PedidoJsonInfo
    {
        public int Codigo { get; set; }
        public PedidoOrigens OrigemEnum { get; set; }
    }
}
