/*
 * Same lookup shape as IConfiguracaoCmdRepository: one string per parameter name.
 */
using Consumer.Abstractions.Data.V2.Repositories;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IConfiguracaoTextoCmdRepository : IRepository
    {
        string SelecionarValor(string parametro);
    }
}
