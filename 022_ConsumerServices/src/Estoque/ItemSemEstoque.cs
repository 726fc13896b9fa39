namespace Consumer.Services.Estoque
{
    /// <summary>
    /// A product variant (or recipe ingredient) whose stock could not cover a sale while negative
    /// stock is not allowed: what was asked and what stood in stock.
    /// </summary>
    public class ItemSemEstoque
    {
        public int CodigoProdutoDetalhe { get; set; }
        public string NomeProduto { get; set; }
        public decimal QuantidadeSolicitada { get; set; }
        public decimal QuantidadeEstoque { get; set; }
    }
}
