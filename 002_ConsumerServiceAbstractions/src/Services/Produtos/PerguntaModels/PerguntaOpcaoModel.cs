/*
 * Question option as listed for sale: the product code and optional detail code, the notes and a
 * price description. It keeps nullable sale and promo prices beside the product's own non-null
 * sale price, along with the quantity limits and the answer text.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaOpcaoModel
    {
        public int Codigo { get; set; }
        public int CodigoProduto { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
        public string Observacao { get; set; }
        public string ObservacaoCupom { get; set; }
        public string PrecoDescricao { get; set; }
        public decimal? PrecoPromo { get; set; }
        public decimal? PrecoVenda { get; set; }
        public decimal PrecoVendaProduto { get; set; }
        public decimal QtdMax { get; set; }
        public decimal QtdMin { get; set; }
        public string RespostaDescricao { get; set; }
    }
}
