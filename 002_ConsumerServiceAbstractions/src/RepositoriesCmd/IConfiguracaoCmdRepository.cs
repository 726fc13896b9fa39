/*
 * Looks up one configuration value as a string by parameter name.
 */
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IConfiguracaoCmdRepository : IRepository
    {
        string SelecionarValor(string parametro);
    }
}
