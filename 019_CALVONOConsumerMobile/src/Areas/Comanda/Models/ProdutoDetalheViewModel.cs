using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Consumer.Resources.Mobile.Comanda;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

using CALVONO.Common;
using CALVONO.Consumer.Mobile.Models;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class ProdutoDetalheViewModel
    {
        [Display(Name = "CodigoProdutoDetalhe", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public int CodigoProdutoDetalhe { get; set; }

        [Display(Name = "CodigoProduto", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public int CodigoProduto { get; set; }

        [Display(Name = "Nome", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public string Nome { get; set; }

        [Display(Name = "Descricao", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public string Descricao { get; set; }

        [Display(Name = "UrlImage", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public string UrlImage { get; set; }

        /// <summary>
        /// None of the lists or arrays is initialised here, so each stays null until something
        /// assigns it.
        /// </summary>
        [Display(Name = "Perguntas", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public List<WizardPerguntaViewModel> Perguntas { get; set; }

        #region combo multi
        [Display(Name = "TodasPartes", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public List<ProdutoTamanhoViewModel> TodasPartes { get; set; }

        /// <summary>
        /// Holds the part limit as data only; this class does not check SelectedPartes against it.
        /// </summary>
        [Display(Name = "QtdMaximaPartes", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public int QtdMaximaPartes { get; set; }

        [Display(Name = "SelectedPartes", ResourceType = typeof(ProdutoDetalheViewModelRes))]
        public int[] SelectedPartes { get; set; }
        #endregion

        public string ObservacoesAdicionais { get; set; }
        public IEnumerable<ProdutoViewModel>? TodosComplementos { get; set; }
        public List<ItemExibicaoInt32>? TodasObservacoes { get; set; }
        public int Quantidade { get; set; }

        /// <summary>
        /// Selected complements and notes are arrays of the same element types as the offered
        /// collections, so a chosen entry can be matched against what was listed.
        /// </summary>
        public ProdutoViewModel[] SelectedWizardComplementos { get; set; }
        public ItemExibicaoInt32[] SelectedWizardObservacoes { get; set; }

        public decimal PrecoVenda { get; set; }
    }

}
