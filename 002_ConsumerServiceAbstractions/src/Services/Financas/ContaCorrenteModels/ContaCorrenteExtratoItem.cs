/*
 * One statement line of a customer's current account: the balance before and after, an optional
 * credit or debit, and links to the order, payment, reversed entry and reversal related to it.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels
{
    public class ContaCorrenteExtratoItem  
    {
        public int Codigo { get; set; }
        
        public int CodigoCliente { get; set; }
        
        public int? CodigoPedido { get; set; }

        public string Observacao { get; set; }

        public DateTime? DataHora { get; set; }

        public decimal SaldoInicial { get; set; }

        public decimal? Credito { get; set; }

        public decimal? Debito { get; set; }

        /// <summary>
        /// SaldoInicial and SaldoFinal are non-nullable, so they are 0 when unset, while Credito
        /// and Debito can be null.
        /// </summary>
        public decimal SaldoFinal { get; set; }

        public int? CodigoPagamento { get; set; }

        public int? CodigoContaEstornada { get; set; }

        public int? Numero { get; set; }

        public string Login { get; set; }

        public int? CodigoEstorno { get; set; }

        public DateTime? DataHoraEstorno { get; set; }

        public string Info { get; set; }

        public decimal? Valor { get; set; }
    }
}
