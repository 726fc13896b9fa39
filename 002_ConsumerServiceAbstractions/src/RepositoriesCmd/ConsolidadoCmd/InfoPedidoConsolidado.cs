/*
 * Three order aggregates: count, average days between orders as an int, and average ticket as a
 * decimal.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd
{
    public class InfoPedidoConsolidado
    {
        public int MediaDiasEntrePedido { get; set; }
        public int QuantidadePedido { get; set; }
        public decimal ValorTicketMedio { get; set; }
    }
}
