/*
 * Describes one receivable with its amount, dates, fee percentage and lookup codes. It has every
 * field of ContasReceberSalvarParam plus Codigo and the BloqueadoEdicao flag; nothing here sets
 * that flag.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels
{
    public class ContasReceberDetalheItem
    {
        public int Codigo { get; set; }
        public int CodigoCategoriaContas { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public short? CodigoOperadoraCartao { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataPagamento { get; set; }
        public DateTime? DataCredito { get; set; }
        public string Observacao { get; set; }
        public decimal PercentualTaxa { get; set; }
        public bool BloqueadoEdicao { get; set; }
    }
}
