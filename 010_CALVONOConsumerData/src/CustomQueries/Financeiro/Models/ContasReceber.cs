/*
 * Plain data holder for a receivable entry with two derived read-only values: Status, from
 * DataCredito against the local current date, and PercentualPago, the share of TotalPagar that
 * Valor represents. Both are recomputed on every read, so nothing stored needs updating when the
 * inputs change.
 */
using CALVONO.Common;
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Financeiro.Models
{
    public class ContasReceber
    {
        public int Codigo { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public int CodigoCategoriaContas { get; set; }
        public int? CodigoCaixa { get; set; }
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
        public decimal ValorLiquido { get; set; }
        public DateTime DataPagamento { get; set; }
        public DateTime? DataCredito { get; set; }
        public DateTime? DataDeletePedido { get; set; }
        /// <summary>
        /// Only date parts are compared: no credit date gives Não Creditado, a credit date today or
        /// earlier gives Pago e Creditado, and a later one gives Recebimento Previsto.
        /// </summary>
        public string Status
        {
            get
            {
                if (this.DataCredito.HasValue && this.DataCredito.Value.Date <= DateTime.Now.Date)
                {
                    return "Pago e Creditado";
                }
                else
                if (this.DataCredito.HasValue && this.DataCredito.Value.Date > DateTime.Now.Date)
                {
                    return "Recebimento Previsto";
                }
                else
                {
                    return "Não Creditado";
                }                    
            }           
        }
        public DateTime? NFDataHoraEmissao { get; set; }
        public int? NFSerie { get; set; }
        public int? NFNumero { get; set; }
        public DateTime? DataAbertura { get; set; }
        public decimal? TotalPagar { get; set; }
        /// <summary>
        /// Returns null when TotalPagar is null, so callers must handle a missing percentage.
        /// </summary>
        public decimal? PercentualPago
        {
            get
            {
                int percentual = 100;

                if (this.TotalPagar == null)
                {
                    return null;
                }

                // Verifica se o Total a Pagar é zerado
                decimal totPagar = (this.TotalPagar != null && this.TotalPagar != 0) ?
                    (this.Valor * 100) / (decimal)this.TotalPagar :
                    0;

                // Se for diferente de 100, pega o valor, senão, é 100%
                if (totPagar != 100)
                {
                    return Helper.ToDecimalRound(totPagar, 2);
                }

                return percentual;                
            }
        }
        public string DescricaoPos { get; set; }

    }
}
