using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.V2.Repositories.Crud;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for CONFIGURACAOTEXTO keyed by int.
    /// </summary>
    public interface IConfiguracaoTextoRepository : ICrudRepository<CONFIGURACAOTEXTO, int>
    {
        CONFIGURACAOTEXTO SelecionarParametro(string parametro);
    }
}
