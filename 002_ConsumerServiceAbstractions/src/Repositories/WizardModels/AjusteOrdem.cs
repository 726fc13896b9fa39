/*
 * One code/order pair of the batch passed to IWizardRepository.AlterarOrdem.
 */
namespace Consumer.ServiceAbstractions.Repositories.WizardModels
{
    public class AjusteOrdem
    {
        public int Codigo { get; set; }
        public short Ordem { get; set; }
    }
}
