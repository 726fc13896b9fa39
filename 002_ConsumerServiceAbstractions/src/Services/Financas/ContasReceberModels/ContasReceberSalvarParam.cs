/*
 * Carries the editable fields of a receivable; it matches ContasReceberDetalheItem except that it
 * has no Codigo and no BloqueadoEdicao.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContasReceberModels
{
    public class ContasReceberSalvarParam
    {
        public int CodigoCategoriaContas { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public short? CodigoOperadoraCartao { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataPagamento { get; set; }
        public DateTime? DataCredito { get; set; }
        public string Observacao { get; set; }
        public decimal PercentualTaxa { get; set; }
    }
}
