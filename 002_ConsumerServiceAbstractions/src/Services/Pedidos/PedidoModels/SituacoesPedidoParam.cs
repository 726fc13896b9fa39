using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public enum SituacoesPedidoParam
    {
        Todos,

        [Display(Name = "Não excluídos")]
        NaoExcluidos,

        Aberto,

        Fechado,

        Excluido,
        Finalizado,
        Cancelado
    }
}
