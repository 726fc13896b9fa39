/*
 * Flat view of a sellable product detail, exposed through IProdutoDetalheVendaInfo, that joins
 * product, category, size and custom-product fields with its prices.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class ProdutoDetalheVendaViewModel : IProdutoDetalheVendaInfo
    {
        public int Codigo { get; set; }
        public int CodigoCategoria { get; set; }
        public int CodigoCategoriaProduto { get; set; }
        public string CodigoPersonalizado { get; set; }
        public int CodigoProduto { get; set; }
        public int CodigoProdutoDetalhe { get; set; }
        /// <summary>
        /// Nullable, as is CodigoTamanho below, so a detail can carry no custom product and no
        /// size.
        /// </summary>
        public int? CodigoProdutoPersonalizado { get; set; }
        public int? CodigoTamanho { get; set; }
        public string Descricao { get; set; }
        public string Nome { get; set; }
        public string NomeExtendido { get; set; }
        public string NomeExtendidoTamanho { get; set; }
        public string NomeProduto { get; set; }
        public string NomeProdutoPersonalizado { get; set; }
        /// <summary>
        /// The units this flag covers are the ones listed in UnidadesComercializacao (Quilo and
        /// Litro).
        /// </summary>
        public bool PorKgOuLt { get; set; }
        public decimal PrecoVenda { get; set; }
        public int QuantidadeMaximaPartes { get; set; }
        public string Sigla { get; set; }
        public string Tamanho { get; set; }
        /// <summary>
        /// Uses the ProdutoTipos enum from CALVONO.Common, which the using above brings in.
        /// </summary>
        public ProdutoTipos Tipo { get; set; }
        public bool Totem { get; set; }
        public decimal Valor { get; set; }
    }
}
