using Consumer.ServiceAbstractions.Services.All;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels
{
    public class MensagemNotificacaoParam
    {
        public AlteracoesPedido Alteracao { get; set; }
        public string NomeEstacao { get; set; }
        public OrigemOperacao OrigemOperacao { get; set; }
        /// <summary>Type of the changed order, when the caller knows it.</summary>
        public CALVONO.Common.PedidosTipo? Tipo { get; set; }
    }
}
