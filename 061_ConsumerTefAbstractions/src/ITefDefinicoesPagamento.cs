namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Dados do pagamento a lançar no pedido para uma transação TEF.
    /// </summary>
    public interface ITefDefinicoesPagamento
    {
        /// <summary>"TEF" or "PIX"; empty is taken as TEF.</summary>
        string TipoTransacao { get; }
        int? CodigoCaixa { get; }
        int? CodigoPedido { get; }
        int CodigoFormaPagamento { get; }
        /// <summary>Used for PIX; for TEF the operator comes from the card name.</summary>
        short? OperadoraCartao { get; }
        decimal Valor { get; }
        int NumeroParcelas { get; }
        string Observacao { get; }
    }
}
