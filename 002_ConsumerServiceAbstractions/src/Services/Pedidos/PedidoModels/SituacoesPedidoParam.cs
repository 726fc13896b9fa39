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
        // Other names the order services use for the same stored values.
        Finalizado = Fechado,
        Cancelado = Excluido
    }
}
