using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoResumoModel
    {
        public bool Calculado { get; set; }
        public bool Editavel { get; set; }
        public PedidoSituacoes SituacaoEnum { get; set; }
        public decimal? ValorTotal { get; set; }
    }
}
