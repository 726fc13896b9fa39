namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    /// <summary>The integration JSON (marketplace, delivery hub) stored for one order.</summary>
    public class PedidoIntegracaoJsonInfo
    {
        public int CodigoPedido { get; set; }
        public string Json { get; set; }
    }
}
