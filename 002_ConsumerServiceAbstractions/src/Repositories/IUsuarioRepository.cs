/*
 * Int-keyed USUARIOS CRUD repository, adding lookups by user code and by contact code.
 */
using Consumer.Abstractions.Data.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.ServiceAbstractions.Repositories
{
    public interface IUsuarioRepository : ICrudRepository<USUARIOS, int>
    {
        USUARIOS Selecionar(int codigo);
        USUARIOS SelecionarContato(int codContato);
    }
}
