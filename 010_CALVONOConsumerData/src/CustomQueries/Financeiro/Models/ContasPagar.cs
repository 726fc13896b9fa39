/*
 * Plain data holder for a payable entry whose only logic is Status, derived on every read from
 * DataPagamento, DataVencimento and the local current date.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class ContasPagar
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal Valor { get; set; }
        public DateTime? DataPagamento { get; set; }
        public decimal Descontos { get; set; }
        public decimal JurosMulta { get; set; }
        public decimal ValorPago { get; set; }
        public string DescricaoCategoria { get; set; }
        public string NomeFornecedor { get; set; }
        public int Parcela { get; set; }
        public int TotalParcelas { get; set; }

        /// <summary>
        /// A set payment date wins over lateness; otherwise only today strictly after the due date
        /// gives Atrasado, so a bill due today yields an empty string.
        /// </summary>
        public string Status
        {
            get
            {
                if (DataPagamento.HasValue)
                {
                    return "Pago";
                }
                else if (DateTime.Now.Date > DataVencimento.Date)
                {
                    return "Atrasado";
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
