/*
 * Describes one selectable option of a wizard question, with its prices and item quantity bounds,
 * and formats the price text for the amount it includes.
 */
using Consumer.Resources.Mobile.Comanda;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class WizardOpcaoViewModel
    {
        [Display(Name = nameof(WizardOpcaoViewModelRes.CodigoOpcao), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public int CodigoOpcao { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.CodigoProdutoDetalhe), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public int? CodigoProdutoDetalhe { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.Descricao), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public string Descricao { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.DescricaoCupom), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public string DescricaoCupom { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.PrecoFormatado), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public string PrecoFormatado { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.PrecoVenda), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public decimal? PrecoVenda { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.QtdItensMin), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public decimal QtdItensMin { get; set; }

        [Display(Name = nameof(WizardOpcaoViewModelRes.QtdItensMax), ResourceType = typeof(WizardOpcaoViewModelRes))]
        public decimal QtdItensMax { get; set; }

        /// <summary>
        /// It has no Display attribute. FormatarPrecoIncluso uses it as the reference price that
        /// PrecoVenda is compared against.
        /// </summary>
        public decimal? PrecoVendaProduto { get; set; }

        public string FormatarPrecoIncluso()
        {
            // Both prices are scaled by QtdItensMax, and a null PrecoVenda counts as zero. For
            // example, PrecoVenda 2.50 with QtdItensMax 3 gives 7.50.
            decimal precoIncluso = PrecoVenda.GetValueOrDefault() * QtdItensMax;

            // A zero or negative total returns null instead of text. This includes a null price or
            // a zero maximum.
            if (precoIncluso <= 0)
            {
                return null;
            }

            decimal preco = PrecoVendaProduto.GetValueOrDefault() * QtdItensMax;

            // Continuing the example, PrecoVendaProduto 4.00 times 3 is 12.00, which is above
            // 7.50, so the result is "De 12.00 por 7.50" with n2 separators from the current
            // culture. An equal or lower reference price shows only 7.50.
            return preco > precoIncluso
                ? $"De {preco:n2} por {precoIncluso:n2}"
                : $"{precoIncluso:n2}";
        }
    }
}
