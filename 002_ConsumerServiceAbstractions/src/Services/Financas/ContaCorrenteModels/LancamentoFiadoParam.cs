/*
 * Request to post an amount to a customer's credit account. It holds a negative-posting flag, an
 * optional payment method and card operator, an optional cash session and the user who posts it.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.ContaCorrenteModels;

public class LancamentoFiadoParam
{
    public int CodigoCliente { get; set; }

    public bool LancarValorNegativo { get; set; }

    public decimal Valor { get; set; }

    public string Observacao { get; set; }
    
    public int? CodigoFormaPagamento { get; set; }

    public short? OperadoraCartao { get; set; }

    /// <summary>
    /// Caso seja nulo, deverá ser aberto o caixa
    /// </summary>
    public int? CodigoCaixa { get; set; }

    public int CodigoUsuario { get; set; }
}
