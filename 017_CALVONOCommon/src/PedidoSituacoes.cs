using System.ComponentModel;

namespace CALVONO.Common
{
    public enum PedidoSituacoes
    {
        [Description("Em Aberto")]
        EmAberto = 0,
        [Description("Finalizado - Fiado")]
        FinalizadoFiado = 1,
        [Description("Finalizado - Pago")]
        FinalizadoPago = 2,
        [Description("Excluído")]
        Excluido = 3,

        // Other names the callers use for the same stored values.
        [Description("Em Aberto")]
        Aberto = EmAberto,
        [Description("Finalizado - Fiado")]
        Fiado = FinalizadoFiado,
        [Description("Finalizado - Pago")]
        Fechado = FinalizadoPago,
        // Other names the order services use for the same stored values.
        [Description("Excluído")]
        Cancelado = Excluido,
        /// <summary>
        /// Cancelado and EXCLUIDO equal 3, the same as Excluido. There is no separate cancelled
        /// state.
        /// </summary>
        [Description("Excluído")]
        EXCLUIDO = Excluido
    }
}
