/*
 * Holds the data for a PIX charge on an order: method and optional card operator code, amount,
 * optional request code, payment id and authorization. It also carries the payer's name, email and
 * tax id, a status text and the end-to-end id.
 */
namespace Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels
{
    public class DefinicoesPagamentoPix
    {
        public int CodigoPedido { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public short? CodigoOperadoraCartao { get; set; }
        public decimal ValorPix { get; set; }
        public int? CodSolicPagamento { get; set; }
        public string PagamentoId { get; set; }
        public string NumeroAutorizacao { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string CnpjOuCpf { get; set; }
        public string Situacao { get; set; }
        public string EndToEndId { get; set; }
    }
}
