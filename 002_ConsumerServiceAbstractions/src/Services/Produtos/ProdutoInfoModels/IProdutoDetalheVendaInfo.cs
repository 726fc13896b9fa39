namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    /// <summary>
    /// A product detail (size) as offered for sale.
    /// </summary>
    public interface IProdutoDetalheVendaInfo
    {
        int Codigo { get; }
        string Nome { get; }
        string NomeExtendidoTamanho { get; }
        string NomeProdutoPersonalizado { get; }
        string Tamanho { get; }
        bool PorKgOuLt { get; }
        decimal PrecoVenda { get; }
    }
}
