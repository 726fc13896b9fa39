/*
 * Plain data holder where Codigo, CodigoContaCorrente, the item, service, delivery and discount
 * amounts and TotalPagar are all nullable, but Recebido is not, so consumers must handle missing
 * breakdown values.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class Recebimentos
    {
        public string Origem { get; set; }
        public int? Codigo { get; set; }
        public int? CodigoContaCorrente { get; set; }
        public DateTime DataPagamento { get; set; }
        public string NomeColaborador { get; set; }
        public string NomeCliente { get; set; }
        public decimal? ValorTotalItens { get; set; }
        public decimal? TotalServico { get; set; }
        public decimal? ValorEntrega { get; set; }
        public decimal? TotalDesconto { get; set; }
        public decimal? TotalPagar { get; set; }
        public decimal Recebido { get; set; }
        public string Tipo { get; set; }
    }
}
