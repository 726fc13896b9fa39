/*
 * Row for a per-item order query: order and item codes, opening date, quantity, unit price and
 * cost, cost and sale totals, profit, item type, and optional delivery and production minutes.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Pedidos.Models
{
    public class ItensPedidoProduto
    {
        public int CodigoPedido { get; set; }
        public int CodigoItemPedido { get; set; }
        public DateTime DataAbertura { get; set; }
        public decimal Quantidade { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal PrecoCusto { get; set; }
        public decimal TotalCusto { get; set; }
        public decimal TotalVenda { get; set; }
        public decimal LucroLiquido { get; set; }
        public string TipoDeItem { get; set; }
        /// <summary>
        /// Nullable, so rows without a recorded time stay null rather than zero.
        /// </summary>
        public int? TEMPOENTREGAMINUTOS { get; set; }
        public int? TEMPOPRODUCAOMINUTOS { get; set; }
        
    }
}
