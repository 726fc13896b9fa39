/*
 * One line of a cash movement listing. It combines order data (order code, number and table) with
 * the payment method, an entry or exit amount, deletion times and an optional link to a cash
 * operation.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.CaixaModels;

public class MovimentacaoCaixaItem
{
    public DateTime DataHora { get; set; }

    public string Tipo { get; set; }

    public DateTime? DataDeletePagamento { get; set; }
    public DateTime? DataDeletePedido {get; set;}
    public string Descricao { get; set; }

    public decimal? Entrada { get; set; }

    public decimal? Saida { get; set; }

    public string FormaPagamento { get; set; }

    public int? CodigoPedido { get; set; }

    public int? Numero { get; set; }

    public short? NumeroMesa { get; set; }

    /// <summary>Utilizado para permitir a inclusão de operações na lista.</summary>
    public int? CodigoCaixaOperacao { get; set; }
    
    /// <summary>
    /// Non-nullable, unlike the other codes here, so it is 0 when not set.
    /// </summary>
    public int CodigoFormaPagamento { get; set; }

    public string Observacao { get; set; }

    public string FormaPagamentoComOperadora { get; set; }
}
