/*
 * Per-client CRM figures. AtualizadoEm is required, while every message, order and value metric is
 * nullable so missing data stays null. Novo is a bool flag found only on this DTO.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Clientes
{
    public class CrmClienteDto
    {
        public bool Novo { get; set; }
        public int Codigo { get; set; }
        public DateTime AtualizadoEm { get; set; }
        public DateTime? UltimaMensagemEm { get; set; }
        public DateTime? BloqueioMensagemEm { get; set; }
        public DateTime? UltimoPedidoEm { get; set; }
        public int? QuantidadePedido { get; set; }
        public decimal? ValorTicketMedio { get; set; }
        public int? MediaDiasEntrePedido { get; set; }
        /// <summary>
        /// These three fields exist only on the DTO and are absent from CrmClienteModel.
        /// </summary>
        public int? CodigoProdutoDetalhePreferido { get; set; }
        public int? QuantidadeTotalPedido { get; set; }
        public decimal? ValorTotalPedido { get; set; }
    }
}
