/*
 * Holds one entry of a supplier account history: due date, amount and an int status code. It also
 * has nullable payment date, discounts, interest and penalty, and paid amount, plus the
 * installment number out of the total and the category and supplier names.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.FornecedoresModels
{
    public class HistoricoContaFornecedorItem
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public string DescricaoCompleta { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal Valor { get; set; }
        public int Status { get; set; }
        public DateTime? DataPagamento { get; set; }
        public decimal? Descontos { get; set; }
        public decimal? JurosMulta { get; set; }
        public decimal? ValorPago { get; set; }
        public int Parcela { get; set; }
        public int TotalParcelas { get; set; }
        public string DescricaoCategoria { get; set; }
        public string NomeFornecedor { get; set; }
    }
}
