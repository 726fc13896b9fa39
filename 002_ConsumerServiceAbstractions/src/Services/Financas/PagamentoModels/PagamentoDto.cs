/*
 * Marked Serializable; holds a payment summary with an optional cash register code, that
 * register's closing date and user name, the method name, an online flag, the paid amount and a
 * note.
 */
using System;
namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    [Serializable]
    public class PagamentoDto
    {
        public int Codigo { get; set; }
        public int? CodigoCaixa { get; set; }
        public DateTime? DataFechamentoCaixa { get; set; }
        public string NomeUsuarioCaixa { get; set; }
        public string FormaPagamento { get; set; }
        public bool Online { get; set; }
        public decimal? ValorPago { get; set; }
        public string Observacao { get; set; }
    }
}
