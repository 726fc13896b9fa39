/*
 * Pairs a short provider id with its name.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd
{
    public class ProviderIdInfo
    {
        public short Id { get; set; }
        public string Name { get; set; }
    }
}
