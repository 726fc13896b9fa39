/*
 * Plain data holder for one date with two decimal totals and two separate integer counts; no
 * logic.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class ExtratoDiario
    {
        public DateTime Data { get; set; }
        public decimal TotalPontuado { get; set; }
        public decimal TotalResgatado { get; set; }
        public int QtdePontuacoes { get; set; }
        public int QtdeResgates { get; set; }

    }
}
