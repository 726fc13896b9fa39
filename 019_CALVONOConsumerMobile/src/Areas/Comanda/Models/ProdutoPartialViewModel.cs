/*
 * Describes a product as it appears under a category, with prices, stock and flags for combos and
 * wizards. Most members are plain data. Three are computed on each read: the sale price plus
 * included amounts, its currency text, and an availability check that, for products out of stock,
 * reads a configuration value from the database.
 */
using System.ComponentModel.DataAnnotations;

using Consumer.Resources.Mobile.Comanda;
using Consumer.Services.Config;

using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Mobile.Helpers;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class ProdutoPartialViewModel
    {
        [Display(Name = "CodigoCategoria", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public int CodigoCategoria { get; set; }

        [Display(Name = "NomeCategoria", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public string NomeCategoria { get; set; }

        [Display(Name = "CodigoProduto", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public int CodigoProduto { get; set; }

        [Display(Name = "NomeProduto", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public string NomeProduto { get; set; }

        [Display(Name = "DescricaoProduto", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public string DescricaoProduto { get; set; }

        [Display(Name = "UnidadeComercializacao", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public string UnidadeComercializacao { get; set; }

        [Display(Name = "Personalizavel", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool Personalizavel { get; set; }

        [Display(Name = "PrecoCusto", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public decimal? PrecoCusto { get; set; }

        [Display(Name = "PrecoVenda", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public decimal? PrecoVenda { get; set; }

        /// <summary>
        /// Builds on PrecoVendaComInclusos, so a missing PrecoVenda shows the fixed text "Vários"
        /// instead of a price; otherwise the sum is formatted with the "C" currency format of the
        /// current culture.
        /// </summary>
        [Display(Name = "PrecoVendaFormatado", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public string PrecoVendaFormatado
        {
            get
            {
                if (!PrecoVendaComInclusos.HasValue)
                    return "Vários";

                return PrecoVendaComInclusos.Value.ToString("C");
            }
        }

        public decimal ValorInclusoPerguntasFechadas { get; set; }
        /// <summary>
        /// Adds ValorInclusoPerguntasFechadas to PrecoVenda. For example, 20.00 plus 5.00 gives
        /// 25.00. When PrecoVenda is null the result is null whatever the included amount is.
        /// </summary>
        public decimal? PrecoVendaComInclusos
        {
            get
            {
                var precoVenda = PrecoVenda;
                var valorIncluso = ValorInclusoPerguntasFechadas;

                if (!precoVenda.HasValue)
                    return null;

                return precoVenda.Value + valorIncluso;
            }
        }

        [Display(Name = "QtdEstoque", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public decimal? QtdEstoque { get; set; }

        [Display(Name = "EstoqueControlado", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool EstoqueControlado { get; set; }

        /// <summary>
        /// A product without stock control is never unavailable. With stock control, a QtdEstoque
        /// above zero leaves it available, and so does a null QtdEstoque, because comparing null
        /// with 0 yields false.
        /// </summary>
        [Display(Name = "Indisponivel", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool Indisponivel
        {
            get
            {
                if (EstoqueControlado)
                {
                    bool qtdindisponivel = QtdEstoque <= 0;
                    if (qtdindisponivel)
                    {
                        // For zero or negative stock, every read opens a new ConsumerContext on
                        // the configured connection string and asks whether negative stock is
                        // allowed; the product is unavailable only when it is not.
                        var srvConfig = new ConfiguracaoService(null, new ConsumerContext(ConfiguracaoConexao.ConnectionString));
                        bool isIndisponivel = !srvConfig.RetornarConfiguracao<bool>(Common.ParametrosEnum.PermiteEstoqueNegativoProdutos).Model;
                        return isIndisponivel;
                    }
                    return qtdindisponivel;
                }
                return false;
            }
        }

        [Display(Name = "PorKgOuLt", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool PorKgOuLt { get; set; }

        [Display(Name = "IsCombo", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool IsCombo { get; set; }

        [Display(Name = "HasWizard", ResourceType = typeof(ProdutoPartialViewModelRes))]
        public bool HasWizard { get; set; }
    }
}
