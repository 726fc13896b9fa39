/*
 * Plain data holder pairing a date with two decimal amounts, ValorReceber and ValorPagar.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class FaturamentoCustosPeriodo
    {
        public DateTime Data { get; set; }
        public decimal ValorReceber { get; set; }
        public decimal ValorPagar { get; set; }
    }
}
