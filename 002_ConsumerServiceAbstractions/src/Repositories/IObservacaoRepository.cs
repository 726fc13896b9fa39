using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Repository for OBSERVACOES keyed by int; the two Selecionar overloads differ only by the
    /// optional category filter.
    /// </summary>
    public interface IObservacaoRepository : ICrudRepository<OBSERVACOES, int>
    {
        /// <summary>
        /// Selecionar uma observação pelo Nome
        /// </summary>
        /// <param name="descricao"></param>
        /// <returns></returns>
        OBSERVACOES Selecionar(string descricao);

        /// <summary>
        /// Selecionar uma observação pelo Nome
        /// </summary>
        /// <param name="descricao"></param>
        /// <param name="codCategoria"></param>
        /// <returns></returns>
        OBSERVACOES Selecionar(string descricao, int codCategoria);
    }
}
