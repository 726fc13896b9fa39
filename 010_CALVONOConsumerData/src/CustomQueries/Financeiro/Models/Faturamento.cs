/*
 * Plain data holder: order code, decimal amount, required opening date and nullable closing date.
 */
using CALVONO.Common;
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class Faturamento
    {
        public int CodigoPedido { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
    }
}
