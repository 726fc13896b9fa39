/*
 * Outcome of a credit-account posting: payment time, amount, the customer's current balance and
 * the customer's name.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;

public class LancamentoFiadoResultado
{
    public DateTime DataPagamento { get; set; }
    public decimal Valor { get; set; }
    public decimal SaldoAtualCliente { get; set; }
    public string NomeCliente { get; set; }
}
