/*
 * Holds CRM search options: opening and closing date ranges, and a flag to keep only orders that
 * have clients.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PesquisaCrmParam
    {
        public Intervalo<DateTime> Abertura { get; set; }
        public Intervalo<DateTime> Fechamento { get; set; }
        public bool SomenteComClientes { get; set; }
    }
}
