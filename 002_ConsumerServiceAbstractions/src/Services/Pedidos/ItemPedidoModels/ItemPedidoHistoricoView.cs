
/*
 * History row for an order item: parent and order links, quantity, product description, unit price
 * and subtotal.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemPedidoHistoricoView
    {
        public int Codigo { get; set; }

        public int? CodigoPai { get; set; }

        public int? CodigoPedido { get; set; }

        public decimal Quantidade { get; set; }

        public string DescricaoProduto { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal Subtotal { get; set; }
    }
}
