using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoImpressaoModels
{
    /// <summary>
    /// Numbering starts at 1, so default(TiposImpressao), which is 0, matches no named member.
    /// </summary>
    public enum TiposImpressao
    {
        [Display(Name = "Cozinha")]
        Cozinha = 1,

        [Display(Name = "Fechamento de conta")]
        FechamentoConta = 2
    }
}
