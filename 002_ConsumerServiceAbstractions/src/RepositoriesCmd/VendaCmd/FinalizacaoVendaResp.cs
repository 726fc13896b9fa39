/*
 * Result of finishing a sale, reduced to the PontuouFidelidade flag.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.VendaCmd
{
    public class FinalizacaoVendaResp
    {
        public bool PontuouFidelidade { get; set; }
    }
}
