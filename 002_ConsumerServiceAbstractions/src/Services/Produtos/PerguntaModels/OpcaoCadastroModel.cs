/*
 * Question option as edited: optional product detail and product type codes, the product name,
 * display and receipt notes, the sale price and a nullable promo price, and the minimum, maximum
 * and multiple-of quantities.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class OpcaoCadastroModel
    {
        public int Codigo { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public int? CodigoProdutoTipo { get; set; }
        public decimal MultiploDe { get; set; }
        public string NomeProduto { get; set; }
        public string Observacao { get; set; }
        public string ObservacaoCupom { get; set; }
        public decimal? PrecoPromo { get; set; }
        public decimal PrecoVenda { get; set; }
        public decimal QtdMax { get; set; }
        public decimal QtdMin { get; set; }
    }
}
