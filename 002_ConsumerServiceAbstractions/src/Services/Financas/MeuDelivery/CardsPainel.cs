/*
 * Shapes the delivery dashboard cards: order count, billed total, average ticket, cancellations
 * and discounts, with a breakdown per channel keyed by a string. FormaPagamentoPainel gives a
 * grand total with a value and percentage per payment method, and FormaPagamentoResult pairs one
 * method name with its total. Both dictionaries start empty, so filling code can add entries at
 * once.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class CardsPainel
    {
        public int QtdePedidosDelivery { get; set; }
        public decimal? ValorTotalFaturado { get; set; }
        /// <summary>
        /// Unlike CanalInfo.TicketMedio, this is a plain settable value and is not computed here.
        /// </summary>
        public decimal TicketMedio { get; set; }
        public int QtdePedidosCancelados { get; set; }
        public decimal? TotalDescontos { get; set; }
        public Dictionary<string, CanalInfo> PedidosPorCanal { get; set; } = new Dictionary<string, CanalInfo>();
    }

    public class CanalInfo
    {
        public int QuantidadePedidos { get; set; }
        public decimal? ValorTotal { get; set; }
        public decimal PercentualValor { get; set; }
        public decimal PercentualQuantidade { get; set; }
        /// <summary>
        /// Computed on each read: it returns 0 when QuantidadePedidos is zero or negative, which
        /// also avoids dividing by zero, and treats a null ValorTotal as 0. For example, ValorTotal
        /// 150.00 over 4 orders gives 37.50.
        /// </summary>
        public decimal TicketMedio
        {
            get
            {
                if (this.QuantidadePedidos <= 0)
                {
                    return 0;
                }
                return (this.ValorTotal ?? 0) / this.QuantidadePedidos;
            }
        }
    }
    public class FormaPagamentoResult
    {
        public decimal? ValorTotal { get; set; }
        public string FormaPagamento { get; set; }
    }

    public class FormaPagamentoPainel
    {
        public decimal? ValorTotalGeral { get; set; }
        public Dictionary<string, FormaPagamentoInfo> DetalhesPorFormaPagamento { get; set; } = new Dictionary<string, FormaPagamentoInfo>();
    }

    public class FormaPagamentoInfo
    {
        public decimal? ValorTotal { get; set; }
        public decimal? PercentualValor { get; set; }
    }
}
