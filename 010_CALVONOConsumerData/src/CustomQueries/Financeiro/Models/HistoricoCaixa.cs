/*
 * Plain data holder where both dates and SaldoFinal are nullable but SaldoInicial is not, and
 * StatusCaixa is a stored string, not derived from the dates.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class HistoricoCaixa
    {
        public int Codigo { get; set; }
        public int CodigoUsuario { get; set; }
        public DateTime? DataAbertura { get; set; }
        public DateTime? DataFechamento { get; set; }
        public decimal SaldoInicial { get; set; }
        public decimal? SaldoFinal { get; set; }
        public string Observacao { get; set; }
        public string Login { get; set; }
        public string Nome { get; set; }
        public string StatusCaixa { get; set; }
    }
}
