using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    /// <summary>
    /// A print job (PEDIDOIMPRESSAO) as listed; the codes hold <see cref="TiposImpressao"/>,
    /// <see cref="OrigensImpressao"/> and <see cref="SituacoesImpressao"/> values.
    /// </summary>
    public class ImpressaoPedidoModel
    {
        public int Codigo { get; set; }
        public int CodigoPedido { get; set; }
        public short CodigoTipoImpressao { get; set; }
        public short CodigoOrigemImpressao { get; set; }
        public short CodigoSituacaoImpressao { get; set; }
        public int? Sequencia { get; set; }
        public DateTime InseridoEm { get; set; }
        public DateTime? AutorizadoEm { get; set; }
        public DateTime? ProcessadoEm { get; set; }
    }
}
