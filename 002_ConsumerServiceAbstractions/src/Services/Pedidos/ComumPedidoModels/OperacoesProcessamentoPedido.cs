/*
 * Order processing operations; Calcular, value 0, is the only member, with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ComumPedidoModels
{
    public enum OperacoesProcessamentoPedido
    {
        [Display(Name = "Recalculo efetuado")]
        Calcular
    }
}
