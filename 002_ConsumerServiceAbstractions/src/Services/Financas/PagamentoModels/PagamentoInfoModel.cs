/*
 * Carries the data recorded for one payment: order and cash register links, method, amount and
 * change, and card operator, acquirer and brand. It also has the authorization, NSU and
 * transaction ids, installments, fiscal and TEF request codes, POS and station codes, a prepaid
 * flag and an automation flag.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoInfoModel
    {
        public int? CodigoPedido { get; set; }
        public int? CodigoCaixa { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public decimal Valor { get; set; }
        public short? OperadoraCartao { get; set; }
        public string NumeroAutorizacao { get; set; }
        public long? NsuTransacao { get; set; }
        public string IdTransacao { get; set; }
        public short? NroParcelas { get; set; }
        public int? CodSolicPagtoFiscal { get; set; }
        public long? CodTefTranPayGo { get; set; }
        public string Observacao { get; set; }
        public string Adquirente { get; set; }
        public string Bandeira { get; set; }
        public decimal? ValorTroco { get; set; }
        public bool PrePago { get; set; }
        public int? CodigoPos { get; set; }
        public short? CodigoEstacao { get; set; }
        public int? CodSolicPagto { get; set; }
        /// <summary>
        /// A non-nullable enum, so it holds the enum's default value when it is not set.
        /// </summary>
        public PedidoOrigens Origem { get; set; }
        public short? CodigoCredenciadoraCartao { get; set; }
        public bool IntegradoAutomacao { get; set; }
    }
}
