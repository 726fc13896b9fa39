namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemFichaImpressa
    {
        public int Quantidade { get; set; }
        public int QuantidadeImpressa { get; set; }
    }
}
