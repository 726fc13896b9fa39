/*
 * Per-size sale row of a product detail: size code, description and abbreviation, product name,
 * sale price and its QtdMaximaPartes limit.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ProdutoTamanhoVendaViewModel
    {
        public int CodigoProduto { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public int CodigoTamanho { get; set; }
        public string DescricaoTamanho { get; set; }
        public string NomeProduto { get; set; }
        public decimal PrecoVenda { get; set; }
        public int QtdMaximaPartes { get; set; }
        public string SiglaTamanho { get; set; }
    }
}
