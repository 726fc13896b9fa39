namespace Consumer.ServiceAbstractions.Services.Produtos
{
    /// <summary>
    /// Sizes (PRODUTOTAMANHO) of the customizable products.
    /// </summary>
    public interface IProdutoTamanhoService
    {
    }
}
