namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Cotação de uma entrega por parceiro de logística: valores e tempo estimado (em segundos).
    /// </summary>
    public class LiberacaoDeliveryModel
    {
        public Cotacao cotacao { get; set; }
        public TempoDelivery tempoDelivery { get; set; }
    }

    public class Cotacao
    {
        public double valorBruto { get; set; }
        public double acrescimo { get; set; }
        public double desconto { get; set; }
        public double valorLiquido { get; set; }
    }

    public class TempoDelivery
    {
        public int min { get; set; }
        public int max { get; set; }
    }

    /// <summary>
    /// Como a entrega será paga ao entregador.
    /// </summary>
    public class FormaPagamentoEntrega
    {
        public bool online { get; set; }
        public string metodo { get; set; }
        public string tipoPagamento { get; set; }
        public string bandeira { get; set; }
        public double? valor { get; set; }
        public double? valorEntrega { get; set; }
    }

    /// <summary>
    /// Entregador solicitado: id do pedido no parceiro e link de rastreio.
    /// </summary>
    public class RetornoSolicitacaoDeliveryModel
    {
        public string ExternalOrderId { get; set; }
        public string UrlRastreio { get; set; }
    }
}
