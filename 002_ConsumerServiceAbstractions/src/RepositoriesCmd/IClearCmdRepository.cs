/*
 * Exposes a single parameterless Clear command with no return value.
 */
namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IClearCmdRepository
    {
        void Clear();
    }
}
