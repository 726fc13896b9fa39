/*
 * Two flags for a value calculation: skip promotions, keep the current value.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ValorEstruturaParam
    {
        public bool IgnorarPromocao { get; set; }
        public bool ManterValorAtual { get; set; }
    }
}
