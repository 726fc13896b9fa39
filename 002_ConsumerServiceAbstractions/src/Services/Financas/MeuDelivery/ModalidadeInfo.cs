/*
 * Per-key stats in PedidosPorModalidade. The average and Percentual are plain decimals, while the
 * total value and TotalTaxaEntrega are nullable.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class ModalidadeInfo
    {
        public Int32 QuantidadePedidos { get; set; }
        public Decimal? ValorTotal { get; set; }
        public Decimal MediaValorPedido { get; set; }
        public Decimal Percentual { get; set; }
        public Decimal? TotalTaxaEntrega { get; set; }
    }
}
