/*
 * Update origin: Sistema (0), or MensagemNotificacao (1) with a lowercase display label.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public enum OrigensAtualizacao
    {
        Sistema,

        [Display(Name = "mensagem de notificação")]
        MensagemNotificacao
    }
}
