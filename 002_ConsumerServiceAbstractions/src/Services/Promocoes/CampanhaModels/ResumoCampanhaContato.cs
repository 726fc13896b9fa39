/*
 * Campaign summary of a contact, holding only its balance.
 */
namespace Consumer.ServiceAbstractions.Services.Promocoes.CampanhaModels
{
    public class ResumoCampanhaContato
    {
        public decimal Saldo { get; set; }
    }
}
