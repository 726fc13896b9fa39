/*
 * Records one option chosen in a wizard step by its option code, with an optional quantity and
 * captions from WizardOpcaoEscolhidaViewModelRes.
 */
using Consumer.Resources.Mobile.Comanda;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class WizardOpcaoEscolhidaViewModel
    {
        [Display(Name = "CodigoOpcao", ResourceType = typeof(WizardOpcaoEscolhidaViewModelRes))]
        public int CodigoOpcao { get; set; }

        [Display(Name = "Quantidade", ResourceType = typeof(WizardOpcaoEscolhidaViewModelRes))]
        public decimal? Quantidade { get; set; }
    }
}
