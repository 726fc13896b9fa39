/*
 * Wizard answers chosen for an item: one principal answer plus two lists, the parts and further
 * answers, all of them WizardRespostaEscolhida.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.WizardModels
{
    public class EscolhaRespostasModel
    {
        public List<WizardRespostaEscolhida> Partes { get; set; }
        public WizardRespostaEscolhida Principal { get; set; }
        public List<WizardRespostaEscolhida> Respostas { get; set; }
    }
}
