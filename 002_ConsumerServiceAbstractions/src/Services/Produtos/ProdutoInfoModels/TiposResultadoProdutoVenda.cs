namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    /// <summary>
    /// Which pass of the sale search produced a result: the primary match or the secondary (wider) one.
    /// </summary>
    public enum TiposResultadoProdutoVenda
    {
        ResultadoPrimario,
        ResultadoSecundario
    }
}
