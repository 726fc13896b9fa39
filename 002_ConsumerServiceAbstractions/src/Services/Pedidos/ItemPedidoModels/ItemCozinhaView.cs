
/*
 * Kitchen-view row for one order item. It holds the parent link and item type, quantity, unit
 * price and subtotal, the product, collaborator and kitchen descriptions, and flags for kitchen
 * item, printed, service-fee exemption and selection.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemCozinhaView
    {
        public int Codigo { get; set; }

        public int? CodigoPai { get; set; }

        public int? CodigoItemPedidoTipo { get; set; }

        public decimal Quantidade { get; set; }

        public decimal ValorUnitario { get; set; }

        public decimal Subtotal { get; set; }

        public string DescricaoProduto { get; set; }

        public int CodigoProduto { get; set; }

        public string NomeColaborador { get; set; }

        public string DescricaoCozinha { get; set; }

        public int Numero { get; set; }

        /// <summary>
        /// Reimprimir is a string, while the other flags here are bools.
        /// </summary>
        public string Reimprimir { get; set; }

        public bool ItemCozinha { get; set; }

        public int CodigoPedidoOrigem { get; set; }

        public string UnidadeComercializacao { get; set; }

        public bool ImpressoCozinha { get; set; }

        public int? CodigoPagamento { get; set; }

        public bool IsentoTaxaServico { get; set; }

        public string Observacao { get; set; }

        public bool Selecionar { get; set; }
    }
}
