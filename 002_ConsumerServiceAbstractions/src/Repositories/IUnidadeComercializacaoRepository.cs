using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for UNIDADECOMERCIALIZACAO keyed by short, with a lookup by sigla.
    /// </summary>
    public interface IUnidadeComercializacaoRepository:ICrudRepository<UNIDADECOMERCIALIZACAO, short>
    {
        /// <summary>
        /// Localizar um registro <see cref="UNIDADECOMERCIALIZACAO"/> pela sigla
        /// </summary>
        /// <param name="sigla">Sigla a ser filtrada</param>
        UNIDADECOMERCIALIZACAO SelecionarSigla(string sigla);
    }
}
