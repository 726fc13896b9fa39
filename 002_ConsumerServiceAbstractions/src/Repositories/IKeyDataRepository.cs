using Consumer.Abstractions.Data.V2.Repositories;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Key store for KEYDATA; inserting returns the generated int code instead of going through a
    /// CRUD contract.
    /// </summary>
    public interface IKeyDataRepository : IEntityRepository<KEYDATA>
    {
        /// <summary>
        /// Inserir uma nova chave
        /// </summary>
        /// <param name="entity">item a inserir</param>
        /// <returns>Código único inserido</returns>
        int Inserir(KEYDATA entity);

        /// <summary>
        /// Limpar chaves inválidas
        /// </summary>
        void Limpar();
    }
}
