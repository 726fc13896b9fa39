/*
 * Reads the system configuration as a SistemaConfig and sets a boolean product-import value.
 */
using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    public interface IConfigCmdRepository : IRepository
    {
        /// <summary>
        /// Localiza as configurações do sistema
        /// </summary>
        /// <returns></returns>
        SistemaConfig Selecionar();

        /// <summary>
        /// Returns int?, so callers must handle a null result.
        /// </summary>
        int? ImportarProdutos(bool valor);
    }
}
