using Consumer.Abstractions.Data.V2.Repositories;
using Consumer.ServiceAbstractions.Repositories.Acesso;

namespace Consumer.ServiceAbstractions.Repositories
{
    /// <summary>
    /// Queries of Acesso that map to no single entity key.
    /// </summary>
    public interface IAcessoRepository : IRepository
    {
        UsuarioInfo VerificarAdministrador(int codUsuario);
        bool VerificarPermissao(int codUsuario, int codPermissao);
    }
}
