using System;
using System.Collections.Generic;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Totals of an order computed from its items, fees, discounts and payments.
    /// </summary>
    public class TotalizacaoPedido
    {
        public TotalizacaoItens Itens { get; set; }
        public decimal ValorTotalPago { get; set; }
        public decimal ValorTotalEntrega { get; set; }
        public decimal ValorTotalIva { get; set; }
        public decimal ValorTotalDescontoIcmsDeson { get; set; }
        public decimal? PercentualDesconto { get; set; }
        public decimal ValorTotalDesconto { get; set; }
        public decimal? PercentualServico { get; set; }
        public decimal ValorTotalServico { get; set; }
        /// <summary>Items (no tip items) + service + delivery + VAT - discount - ICMS relief, as CalcularTotalPagar adds the stored values.</summary>
        public decimal ValorTotalPedido => (Itens?.ValorTotalItensNaoGorjeta ?? 0) + ValorTotalServico + ValorTotalEntrega + ValorTotalIva - ValorTotalDesconto - ValorTotalDescontoIcmsDeson;
        /// <summary>Negative when the order is overpaid.</summary>
        public decimal ValorRestantePagar => ValorTotalPedido - ValorTotalPago;
    }
}
