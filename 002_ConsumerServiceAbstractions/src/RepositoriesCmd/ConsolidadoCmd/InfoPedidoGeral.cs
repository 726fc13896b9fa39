/*
 * Order aggregate: a count, a decimal sum of values and a non-nullable latest date.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.ConsolidadoCmd
{
    public class InfoPedidoGeral
    {
        public int Quantidade { get; set; }
        public decimal SomaValores { get; set; }
        public DateTime UltimaDataEm { get; set; }
    }
}
