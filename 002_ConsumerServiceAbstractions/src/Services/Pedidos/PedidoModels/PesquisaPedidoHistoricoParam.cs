/*
 * Holds search options for order history: date ranges, attendant, client and status text, a flag
 * for deleted orders, plus generic filter items and sort options. The two lists are null unless
 * set.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common;
using CALVONO.Common.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PesquisaPedidoHistoricoParam
    {
        public Intervalo<DateTime> Abertura { get; set; }
        public string Atendente { get; set; }
        public string Cliente { get; set; }
        public Intervalo<DateTime> Fechamento { get; set; }
        public IList<IFilterItem> Filters { get; set; }
        public bool IncluirExcluidos { get; set; }
        public IList<SortOption> Orders { get; set; }
        public string Status { get; set; }
    }
}
