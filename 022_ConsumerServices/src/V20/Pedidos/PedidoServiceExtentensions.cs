using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Métodos de Extensões para os Serviços de Dominio
    /// Quaisquer métodos que manipulem itens do pedido, deverão
    /// estar neste arquivo.
    /// </summary>
    public static class PedidoServiceExtentensions
    {
        /// <summary>
        /// Texto de DETALHES do item: as observações da lista (pela descrição) e depois o texto
        /// livre, separados por vírgula; vazio quando não há observação.
        /// </summary>
        public static string FormatarObservacao(this Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ItemModel self)
        {
            var partes = new System.Collections.Generic.List<string>();
            if (self.Observacao?.Lista != null)
                partes.AddRange(System.Linq.Enumerable.Select(self.Observacao.Lista, r => r.Descricao));
            if (!string.IsNullOrWhiteSpace(self.Observacao?.Livre))
                partes.Add(self.Observacao.Livre);
            return string.Join(",", System.Linq.Enumerable.Where(partes, r => !string.IsNullOrWhiteSpace(r)));
        }

        /// <summary>
        /// Soma os valores do pedido
        /// </summary>
        public static decimal SomarValoresPedido(this PEDIDOS self)
        {
            // Only the item subtotal is returned; service, delivery fee, tax and discounts are
            // left out, and a null subtotal yields 0.
            return self.VALORTOTALITENS.GetValueOrDefault();
        }

        /// <summary>
        /// Calcular valor total do pedido
        /// </summary>
        public static decimal CalcularValorTotal(this PEDIDOS self)
        {
            // Null parts count as zero; VALORENTREGA is added directly since it is not nullable.
            // Example: items 50 + service 5 + delivery 8 + tax 0 gives 63.
            var total = self.VALORTOTALITENS.GetValueOrDefault()
                + self.TOTALSERVICO.GetValueOrDefault()
                + self.VALORENTREGA
                + self.VALORIVA.GetValueOrDefault();

            // Both discount fields are subtracted together, so items 50, delivery 8, discount 10
            // and ICMS relief 2 gives 46.
            var desconto = self.TOTALDESCONTO.GetValueOrDefault()
                + self.TOTALDESCONTOICMSDESON.GetValueOrDefault();

            return total - desconto;
        }
    }
}
