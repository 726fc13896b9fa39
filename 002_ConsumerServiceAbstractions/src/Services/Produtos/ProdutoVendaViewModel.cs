/*
 * Product as the sale screen lists it: category, codes, barcode, names, stock control and
 * quantity, customisation, weight and wizard flags, prices and type.
 */
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Produtos
{
    public class ProdutoVendaViewModel
    {
        public string Categoria { get; set; }
        public int Codigo { get; set; }
        public string CodigoBarra { get; set; }
        public int CodigoCategoria { get; set; }
        public bool ControleEstoque { get; set; }
        public string Nome { get; set; }
        public string NomeExtendido { get; set; }
        public bool Personalizavel { get; set; }
        /// <summary>
        /// PorKg and PorKgOuLt are separate flags, so each must be set on its own.
        /// </summary>
        public bool PorKg { get; set; }
        public bool PorKgOuLt { get; set; }
        public bool PossuiWizard { get; set; }
        public decimal? PrecoCusto { get; set; }
        public decimal? PrecoVenda { get; set; }
        /// <summary>
        /// Text form of the price, kept apart from the nullable numeric PrecoVenda.
        /// </summary>
        public string PrecoVendaTexto { get; set; }
        public decimal? QtdEstoque { get; set; }
        public ProdutoTipos Tipo { get; set; }
    }
}
