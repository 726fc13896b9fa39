/*
 * Int counts of campaigns, clients and segments for campaign sends.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.CrmCmd
{
    public class InfoCampanhaEnvio
    {
        public int NumeroCampanhas { get; set; }
        public int NumeroClientes { get; set; }
        public int NumeroSegmentos { get; set; }
    }
}
