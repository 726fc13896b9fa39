/*
 * Holds a receivable row for listing, with lookup codes and their matching descriptions, gross
 * amount, fee percentage and net amount, and payment and credit dates. It also carries optional
 * order, cash register and current account links, the order's origin, status, invoice data,
 * opening date, amount due, paid percentage and POS description.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels
{
    public class ContasReceberItem
    {
        public int Codigo { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public int CodigoCategoriaContas { get; set; }
        public int? CodigoCaixa { get; set; }
        /// <summary>
        /// Typed int? here, while ContasReceberDetalheItem and ContasReceberSalvarParam use short?
        /// for the same code.
        /// </summary>
        public int? CodigoOperadoraCartao { get; set; }
        public int? CodigoPedido { get; set; }
        public int? CodigoContaCorrente { get; set; }
        public string Observacao { get; set; }
        public string DescricaoFormaPagamento { get; set; }
        public string DescricaoCategoriaContas { get; set; }
        public string DescricaoOperadoraCartao { get; set; }
        public string OrigemPedido { get; set; }
        public decimal Valor { get; set; }
        public decimal PercentualTaxa { get; set; }
        /// <summary>
        /// A plain settable value: nothing in this type derives it from Valor and PercentualTaxa,
        /// so the code filling it sets each one separately.
        /// </summary>
        public decimal ValorLiquido { get; set; }
        public DateTime DataPagamento { get; set; }
        public DateTime? DataCredito { get; set; }
        public DateTime? DataDeletePedido { get; set; }
        public string Status { get; set; }
        public DateTime? NFDataHoraEmissao { get; set; }
        public int? NFSerie { get; set; }
        public int? NFNumero { get; set; }
        public DateTime? DataAbertura { get; set; }
        public decimal? TotalPagar { get; set; }
        public decimal? PercentualPago { get; set; }
        public string DescricaoPos { get; set; }
    }
}
