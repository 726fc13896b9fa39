/*
 * Holds options and outcome flags for settling an order's payment, an optional LancamentoParam for
 * a fiado entry, and a list of PagamentoPos rows. Each PagamentoPos carries the order, an optional
 * POS code, amount, description and authorization. RespostaPagamento reuses both the
 * LancamentoParam type and PagamentoPos.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoInfoOpcao
    {
        /// <summary>
        /// Starts true, so this processing is on unless a caller turns it off; every other flag
        /// here starts false.
        /// </summary>
        public bool ProcessarFechamento { get; set; } = true;
        public int CodigoPedido { get; set; }
        public int Numero { get; set; }
        public int QuantidadePessoas { get; set; }
        public bool BloquearFinalizacao { get; set; }
        public bool HabilitaPagamentoPrevisto { get; set; }
        public bool FechouConta { get; set; }
        public bool PagamentoFiado { get; set; }
        public string StatusModificadoDelivery { get; set; }
        public Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels.LancamentoParam Fiado { get; set; }
        public bool SolicitouImpressaoConta { get; set; }
        public bool Atualizou { get; set; }
        public bool ImprimirSenhaAtendimento { get; set; }
        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public List<PagamentoPos> PagamentoPosList { get; set; }
    }
    public class PagamentoPos
    {
        public int CodigoPedido { get; set; }
        public int? CodigoPOS { get; set; }
        public decimal Valor { get; set; }
        public string Descricao { get; set; }
        public string NumeroAutorizacao { get; set; }
    }
}
