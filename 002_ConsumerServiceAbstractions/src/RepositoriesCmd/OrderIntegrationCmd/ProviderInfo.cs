/*
 * Carries one short-typed provider identifier and has no behaviour.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.OrderIntegrationCmd
{
    public class ProviderInfo
    {
        public short ProviderID { get; set; }
    }
}
