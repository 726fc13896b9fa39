/*
 * Links an order item to an optional payment, with a nullable DataDelete and a payment note.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Financas.PagamentoModels
{
    public class PagamentoParcialDto
    {
        public int Codigo { get; set; }
        public int CodigoItemPedido { get; set; }
        public int? CodigoPagamento { get; set; }
        public DateTime? DataDelete { get; set; }
        public string ObservacaoPagamento { get; set; }
    }
}
