/*
 * Print origin, Automatica (0) or Manual (1), each with an accented display name.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    public enum OrigensImpressao
    {
        [Display(Name = "Automática")]
        Automatica,

        [Display(Name = "Manual")]
        Manual
    }
}
