using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom
{
    /// <summary>
    /// One order item as receipts print it, with its add-ons and its child items.
    /// </summary>
    public class ImpressaoPedidoItem
    {
        public decimal Quantidade { get; set; }
        public string Descricao { get; set; }
        public string Observacao { get; set; }
        public decimal ValorUnitario { get; set; }

        /// <summary>Value of the item itself, without its add-ons.</summary>
        public decimal ValorTotal { get; set; }

        /// <summary>Set when the item stands for a payment (e.g. a tip charged as item).</summary>
        public int? CodigoPagamento { get; set; }

        public List<ImpressaoPedidoComplemento> Complementos { get; set; } = new List<ImpressaoPedidoComplemento>();
        public List<ImpressaoPedidoItem> Filhos { get; set; } = new List<ImpressaoPedidoItem>();
    }

    /// <summary>
    /// An add-on of an order item.
    /// </summary>
    public class ImpressaoPedidoComplemento
    {
        public decimal Quantidade { get; set; }
        public string Descricao { get; set; }
        public decimal ValorUnitario { get; set; }
        public decimal ValorTotal { get; set; }
    }
}
