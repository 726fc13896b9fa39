/*
 * Order count with a nullable total, stored per string key in
 * TempoEntregaPainel.PedidosPorEntregador.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.MeuDelivery
{
    public class EntregadorInfo
    {
        public Int32 QuantidadePedidos { get; set; }
        public Decimal? ValorTotal { get; set; }
    }
}
