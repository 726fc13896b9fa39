/*
 * Item summary pairing an integer count with a decimal total.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.PedidoItem
{
    public class ResumoItens
    {
        public int Quantidade { get; set; }
        public decimal SomaValorTotal { get; set; }
    }
}
