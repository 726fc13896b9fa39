/*
 * A flat view of one fiscal payment request; the three Possui flags tell whether the request has a
 * payment id, a local payment id and a payment, without carrying those values.
 */
using Consumer.Services.Financeiro;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>A fiscal payment request (SOLICPAGAMENTOFISCAL) of the MF-e validator.</summary>
    public class SolicitacaoPagamentoViewModel
    {
        public int Codigo { get; set; }
        public int CodigoPedido { get; set; }
        public decimal Valor { get; set; }
        public MeiosPagamento MeioPagamento { get; set; }
        public int? CodigoPos { get; set; }
        public bool PossuiIDPagamento { get; set; }
        public bool PossuiIDPagamentoLocal { get; set; }
        public bool PossuiPagamento { get; set; }
    }
}
