/*
 * Per-key stats in PedidosPorRegiao: the same fields as ModalidadeInfo plus MediaTaxaEntrega.
 * ValorTotal and TotalTaxaEntrega are nullable, while the averages and Percentual are plain
 * decimals.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class RegiaoInfo
    {
        public Int32 QuantidadePedidos { get; set; }
        public Decimal? ValorTotal { get; set; }
        public Decimal MediaValorPedido { get; set; }
        public Decimal MediaTaxaEntrega { get; set; }
        public Decimal Percentual { get; set; }
        public Decimal? TotalTaxaEntrega { get; set; }
    }
}
