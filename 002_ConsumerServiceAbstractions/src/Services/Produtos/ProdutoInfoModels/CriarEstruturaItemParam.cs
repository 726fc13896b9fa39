/*
 * Input for building an item structure from an optional product or product detail code, with a
 * decimal quantity, optional item and unit values, and a flag to calculate totals.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class CriarEstruturaItemParam
    {
        public bool CalcularTotais { get; set; }
        public int? CodigoColaborador { get; set; }
        public int? CodigoProduto { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public PedidoOrigens Origem { get; set; }
        public decimal Quantidade { get; set; }
        /// <summary>
        /// Starts as a new instance, so callers need not set it; it is null only if null is
        /// assigned.
        /// </summary>
        public ValorEstruturaParam Valor { get; set; } = new ValorEstruturaParam();
        public decimal? ValorItem { get; set; }
        public decimal? ValorUnitario { get; set; }
    }
}
