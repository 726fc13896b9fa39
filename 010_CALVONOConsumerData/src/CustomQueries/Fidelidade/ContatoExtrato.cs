/*
 * Plain settable properties grouping a contact code, a date, two decimal totals and one integer
 * count, with no logic.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class ContatoExtrato
    {
        public int CodigoContato { get; set; }
        public DateTime Data { get; set; }
        public decimal TotalPontuado { get; set; }
        public decimal TotalResgatado { get; set; }
        public int QtdeResgatesOuPontuacoes { get; set; }
    }
}
