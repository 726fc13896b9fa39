/*
 * Carries an order's closing date, totals and display fields, plus a Selecionado flag.
 * ValorEntrega and ValorTotal are non-nullable and default to 0, while the other totals may be
 * null.
 */
using System;

namespace Consumer.Services.Fiscal
{
    public class NFCeEmitirDto
    {
        public int CodigoPedido { get; set; }
        public DateTime? DataFechamento { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal ValorEntrega { get; set; }
        public decimal? TotalDesconto { get; set; }
        public decimal? TotalDescontoIcmsDeson { get; set; }
        public decimal? ValorTroco { get; set; }
        public decimal ValorTotal { get; set; }
        public string NomeColaborador { get; set; }
        public string Tipo { get; set; }
        public string Status { get; set; }
        public bool Selecionado { get; set; }

    }
}
