using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIGURACAO keyed by string.
    /// </summary>
    public interface IConfiguracaoRepository : ICrudRepository<CONFIGURACAO, string>
    {
        CONFIGURACAO SelecionarConfiguracao(string parametro);
    }
}
