/*
 * Product detail as a selection list row: category, names, description, size, type, sale unit,
 * cost and value.
 */
namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class ProdutoDetalheSelectViewModel
    {
        public int CodigoCategoriaProduto { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        public string Descricao { get; set; }
        public string NomeCategoriaProduto { get; set; }
        public string NomeProduto { get; set; }
        public string NomeProdutoExtendido { get; set; }
        public string NomeSimplesProduto { get; set; }
        /// <summary>
        /// Only PrecoCusto is nullable; Valor is a plain decimal and so always has a value.
        /// </summary>
        public decimal? PrecoCusto { get; set; }
        public string Tamanho { get; set; }
        /// <summary>
        /// Tipo is a string here, not the ProdutoTipos enum.
        /// </summary>
        public string Tipo { get; set; }
        public string UnidadeComercializacao { get; set; }
        public decimal Valor { get; set; }
    }
}
