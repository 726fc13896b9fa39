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
        FechamentoConta = 2,

        /// <summary>Every kind of print of the order.</summary>
        Todas = 3,

        // Other names the order services use for the same stored values.
        Conta = FechamentoConta,
        Cliente = FechamentoConta
    }
}
