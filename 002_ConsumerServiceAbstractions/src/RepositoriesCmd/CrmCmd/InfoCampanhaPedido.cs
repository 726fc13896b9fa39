/*
 * Counts of clients and orders with a decimal sum of order totals.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd
{
    public class InfoCampanhaPedido
    {
        public int NumeroClientes { get; set; }
        public int NumeroPedidos { get; set; }
        public decimal SomaValorTotal { get; set; }
    }
}
