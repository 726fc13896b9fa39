namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    /// <summary>
    /// Tells which code a product lookup receives.
    /// </summary>
    public enum OpcoesCodigoProduto
    {
        Produto
    }
}
