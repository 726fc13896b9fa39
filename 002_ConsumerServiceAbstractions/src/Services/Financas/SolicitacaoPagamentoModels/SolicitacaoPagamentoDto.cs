/*
 * Marked Serializable; records one payment request with its timestamp, order, method, card
 * operator, amount, and text ids for payment, reference, transaction, QR data, transaction type,
 * provider, status and end-to-end id. Unlike the other models here, its CodigoOperadoraCartao is a
 * non-nullable short.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels
{
    [Serializable]
    public class SolicitacaoPagamentoDto
    {
        public int Codigo { get; set; }
        public DateTime DataHora { get; set; }
        public int CodPedido { get; set; }
        public int CodigoFormaPagamento { get; set; }
        public short CodigoOperadoraCartao { get; set; }
        public decimal Valor { get; set; }
        public string IdPagamento { get; set; }
        public string IdReferencia { get; set; }
        public string IdTransacao { get; set; }
        public string QrTransacao { get; set; }
        public string TipoTransacao { get; set; }
        public string Provedor { get; set; }
        public string Situacao { get; set; }
        public string IdEndToEnd { get; set; }
    }
}
